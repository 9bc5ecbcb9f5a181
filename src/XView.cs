/*
 * Base class for view components; each subclass must implement ViewInit.
 */
using UnityEngine;

public abstract class XView : MonoBehaviour
{
    internal abstract void ViewInit();
}
