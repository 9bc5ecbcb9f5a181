/*
 * On each enable, may deactivate the object at random and, when renders is not empty, leaves
 * exactly one randomly chosen entry active.
 */
using UnityEngine;

public class MapRandom : MonoBehaviour
{
    public GameObject[] renders;
    [Range(0,10000)]
    public int random = 10000;
    public void OnEnable()
    {
        // Integer Random.Range excludes its max, so random 10000 never hides the object, and
        // random 0 hides it unless the roll is 0.
        if (Random.Range(0,10000) > random)
        {
            this.gameObject.SetActive(false);   
        }
        if(renders.Length != 0)
        {
            int index = Random.Range(0,renders.Length);
            for (int i = 0; i < renders.Length; i++)
            {
                renders[i].gameObject.SetActive(i == index);
            }
        }
    }
}
