/*
 * Once at start, shifts this object sideways to compensate for a screen aspect ratio that differs
 * from the designed one.
 */
using UnityEngine;

public class AlignCamera : MonoBehaviour
{
	public float ScreenWidth = 16;
	public float ScreenHeight = 9;
	public bool ToRight = false;

    // Start is called before the first frame update
    void Start()
    {
		float screenFactor = (float)Screen.width / Screen.height;
		float parentFactor = ScreenWidth / ScreenHeight;
		int side = ToRight ? -5 : 5;
        // For a 4:3 screen against the 16:9 default, (1.778 - 1.333) * 5 moves the object about
        // 2.22 units left, or right when ToRight is set.
        transform.position = new Vector3(transform.position.x - (parentFactor - screenFactor) * side, transform.position.y, transform.position.z);
    }
}
