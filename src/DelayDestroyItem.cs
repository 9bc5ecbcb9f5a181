using UnityEngine;

/// <summary>
/// Destroys its own object once more than delaySeconds have passed since Start; subclasses add
/// setup in mounted.
/// </summary>
public class DelayDestroyItem : MonoBehaviour
{
    public float delaySeconds = 3f;

    float startTime;

    // Start is called before the first frame update
    void Start()
    {
        startTime = Time.time;
        mounted();
    }
    public virtual void mounted()
    {

    }
    // Update is called once per frame
    void Update()
    {
        if (Time.time - startTime > delaySeconds)
        {
            Destroy(gameObject);
        }
    }
}
