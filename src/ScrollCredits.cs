/*
 * Moves this object in local space from where it first stood to EndPoint over TimeInSecs, and
 * restarts each time it is enabled.
 */
using UnityEngine;

public class ScrollCredits : MonoBehaviour
{
    public float TimeInSecs;

    private Vector3 startPoint;
    public Vector3 EndPoint;

    private bool init = false;
    private float time = 0;

    private void Start()
    {
        // The start point is captured only once, so re-enabling restarts from the original
        // position.
        if (!this.init) {
            this.startPoint = transform.localPosition;            
            this.init = true;
        }
        this.time = 0.0f;
    }

    private void Update()
    {
        transform.localPosition = Vector3.Lerp(this.startPoint, this.EndPoint, this.time);
        this.time += Time.deltaTime / this.TimeInSecs;
    }

    private void Awake()
    {
        this.Start();
    }

    private void OnEnable()
    {
        this.Start();
    }
}
