using UnityEngine;

/// <summary>
/// One touch point of a guide: tells MadeGuideParent which block touches it.
/// </summary>
public class MadeGuideChild : MonoBehaviour
{
    MadeGuideParent madeGuideParent;

    void Start()
    {
        madeGuideParent = GetComponentInParent<MadeGuideParent>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Drag>())
        {
            madeGuideParent.TouchOn(transform.GetSiblingIndex(), other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Drag>())
        {
            madeGuideParent.TouchOff(transform.GetSiblingIndex());
        }
    }
}
