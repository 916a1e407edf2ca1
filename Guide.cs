using System;
using UnityEngine;

/// <summary>
/// The trailer's hitch point, tagged "guide". Car.Update hitches and unhitches it with F.
/// </summary>
[Serializable]
public class Guide : MonoBehaviour
{
    public virtual void MakeConnection()
    {
        Transform hook = GameObject.FindGameObjectWithTag("hook").transform;
        rigidbody.isKinematic = true;
        transform.parent = hook;
        transform.position = hook.position;
        GameObject.FindGameObjectWithTag("game").GetComponent<game>().connected = true;
    }

    public virtual void DisconnectTrailer()
    {
        rigidbody.isKinematic = false;
        transform.parent = null;
        GameObject.FindGameObjectWithTag("game").GetComponent<game>().connected = false;
    }
}
