/*
 * Each physics step pushes the assigned Rigidbody by the shared wind vector, skipping zero wind.
 */
using UnityEngine;

public class WindObject : MonoBehaviour
{
    public Rigidbody rigidbody;

    private void FixedUpdate()
    {
        if(rigidbody && Wind.wind != Vector3.zero)
        {
            rigidbody.AddForce(Wind.wind);
        }
    }
}
