/*
 * Shows a camp tab's checked or unchecked look by swapping the background sprite and label color
 * when its UICheckbox changes state, and shows a lock mark while locked.
 */
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
public class CampCheckBoxController : MonoBehaviour
{
    public int Camp = 0;
    [SerializeField] string checkedBackground = null;
    [SerializeField] string uncheckedBackground = null;
    [SerializeField] Color checkedTextColor;
    [SerializeField] Color uncheckedTextColor;
    [SerializeField] UISprite background = null;
    [SerializeField] UISprite lockmark = null;
    [SerializeField] UILabel label = null;

    private UICheckbox checkbox;
    private bool locked = false;

    void Start()
    {
        checkbox = GetComponent<UICheckbox>();

        if (checkbox != null)
        {
            checkbox.onStateChange += OnActivateDelegate;
            SetActiviteState(checkbox.isChecked);
            // Applies a lock set before Start, when SetLockState had no checkbox yet and did
            // nothing.
            SetLockState(locked);
            // The checkbox component is switched off after its current state is applied; the
            // state-change subscription stays in place.
            checkbox.enabled = false;
        }
    }

    void OnActivateDelegate(bool isActive)
    {
        // State changes are ignored while this controller is disabled.
        if (enabled)
        {
            SetActiviteState(isActive);
        }
    }

    void SetActiviteState(bool isActive)
    {
        if (background != null)
        {
            background.spriteName = isActive ? checkedBackground : uncheckedBackground;
        }

        if (label != null)
        {
            label.color = isActive ? checkedTextColor : uncheckedTextColor;
        }
    }

    public bool isLocked
    {
        get { return locked; }
        set
        {
            locked = value;
            SetLockState(locked);
        }
    }

    public void SetLockState(bool val)
    {
        // Does nothing until Start has found the checkbox, after which Start reapplies the stored
        // lock.
        if (checkbox != null && lockmark != null)
        {
            lockmark.gameObject.SetActive(val);
        }
    }

    void OnDestroy()
    {
        background = null;
        label = null;
        lockmark = null;
        checkbox = null;
    }
}
