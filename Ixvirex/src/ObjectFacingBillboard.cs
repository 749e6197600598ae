/*
 * Turns this object so its forward points along the target's backward axis, with the target's up,
 * whenever either transform has changed. It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Tactics/Extension/ObjectFacingBillboard")]
public class ObjectFacingBillboard : MonoBehaviour
{
    [SerializeField]    private Transform       m_Target;

    private Transform   mTransform;

    void Awake()
    {
        mTransform = transform;

        // Without a target, the component disables itself so that Update never reads a missing
        // transform.
        if( !m_Target )
            enabled = false;
    }

    void Update()
    {
        if( mTransform.hasChanged || m_Target.hasChanged )
        {
            // Looking at its own position plus the target's back vector points this object's
            // forward along that back vector.
            mTransform.LookAt( mTransform.position + m_Target.rotation * Vector3.back , m_Target.rotation * Vector3.up ); 
        }
    }
}
