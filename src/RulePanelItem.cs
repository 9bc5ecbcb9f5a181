/*
 * A two-page rules viewer. The toggle button alternates between the two sprites, the close button
 * hides the object, and each enable resets the zoomable image's position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RulePanelItem : MonoBehaviour
{
    public Sprite image1;
    public Sprite image2;

    public Image image;
    public Button close;
    public Button toggle;

    int page = 1;

    void Awake()
    {
        toggle.onClick.AddListener(() =>
        {
            // page only ever holds 1 or 2, and each press flips it and shows the matching sprite.
            page = page == 1 ? 2 : 1;
            image.sprite = page == 1 ? image1 : image2;
        });
        close.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    private void OnEnable()
    {
        // Re-enabling the panel moves the image back to its starting position after an earlier
        // drag.
        image.GetComponent<ImageEff>().reset();
    }
}
