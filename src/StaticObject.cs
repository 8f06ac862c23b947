/*
 * _Awake keeps this object across scene loads; Unity never calls it itself.
 */
using UnityEngine;

public class StaticObject : MonoBehaviour {

    //----------------------------------------------------------------------------------------------------
    protected void _Awake() {
        DontDestroyOnLoad(gameObject);
    }
}
