/*
 * Attaches this object at Start to the descendant of Target whose name equals BoneName. Ordinary
 * objects become children of that bone and take Offset as their local position. Objects with a
 * ProjectileComponent stay unparented and are placed at the bone's world position plus Offset.
 */
using UnityEngine;

public class AttachBonePosition : MonoBehaviour
{
    public GameObject Target;
    public string BoneName;
    public Vector3 Offset;
    public Quaternion Rotation;
    Transform Bone;
    public Quaternion LocalRotation;
    public bool SetLocalRotation;

    public bool WorldSpace = true;

    void Start()
    {
        Attach();
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void Attach()
    {
        if (Target == null)
        {
            return;
        }
        // An object that already has a parent is left alone, so calling Attach again after a
        // successful attach does nothing.
        if (gameObject.transform.parent)
        {
            return;
        }
        Bone = _FindBone();
        if (Bone)
        {
            if (Bone.name == "APControl")
            {
                Bone.transform.localScale = Vector3.one;
            }
            if (gameObject.GetComponent<ProjectileComponent>() == null)
            {
                gameObject.transform.parent = Bone;
            }
            if (WorldSpace)
            {
                gameObject.transform.localPosition = Offset;
                gameObject.transform.rotation = Rotation;
                gameObject.transform.forward = Target.transform.forward;
            }
            if (gameObject.GetComponent<ProjectileComponent>() != null)
            {
                // With no parent, localPosition is the world position, so this puts projectiles at
                // the bone plus Offset in world space.
                gameObject.transform.localPosition = Bone.position + Offset;
            }
        }
        if (SetLocalRotation)
        {
            gameObject.transform.localRotation = LocalRotation;
        }
    }

    public void ResetRotation()
    {
        gameObject.transform.rotation = Rotation;
    }

    Transform _FindBone()
    {
        Transform[] children = Target.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == BoneName)
            {
                return child;
            }
        }
        return null;
    }
}
