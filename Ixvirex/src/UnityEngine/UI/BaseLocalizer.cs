/*
 * Base for localizer components: subclasses supply the key through localizationKey and do their
 * work in Awake.
 */
using UnityEngine;

namespace UnityEngine.UI
{
public abstract class BaseLocalizer : MonoBehaviour
{
    virtual protected string localizationKey { get { return string.Empty; } }

    virtual protected void Awake() {}
}
}
