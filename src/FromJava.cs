using UnityEngine;

public class FromJava : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// Public single-string method that can be reached by a native message call; it forwards the
	/// text to the test log.
	/// </summary>
	public void CSharpFunc (string data) {
		TestPanel.Instance.append(data);
	}
}
