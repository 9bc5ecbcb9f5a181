using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Holds no behaviour; Start and Update are empty.
/// </summary>
public class ScreenEff : MonoBehaviour
{
    // Start is called before the first frame update

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
