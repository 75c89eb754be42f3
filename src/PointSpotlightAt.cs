/*
 * Aims this object at a point that eases toward the target each frame.
 */
using UnityEngine;

public class PointSpotlightAt : MonoBehaviour
{
    public GameObject Target;

    public float FollowSpeed = 1.0f;

    private Vector3 targetLocation;

	// Use this for initialization
	void Start ()
    {
        this.targetLocation = this.Target.transform.position;
        this.UpdateLookAt();
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateLookAt();
    }

    private void UpdateLookAt()
    {
        // Each frame closes FollowSpeed × deltaTime of the remaining gap, which is about 1/60 at
        // 60 fps with a speed of 1.
        this.targetLocation = Vector3.Slerp(this.targetLocation, this.Target.transform.position, FollowSpeed * Time.deltaTime);
        this.transform.LookAt(this.targetLocation);
    }
}
