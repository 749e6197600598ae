using System.Collections;
using UnityEngine;

/// <summary>
/// The hit marker of the player's own tank: an arrow around the screen centre pointing, as the
/// camera looks, toward where the shot came from, shown for SHOW_TIME seconds after each hit.
/// </summary>
public class U_UIHitManager : MonoSingleton<U_UIHitManager>
{
    private const float SHOW_TIME = 1f;

    public RectTransform HitArrow;

    public void Initial(Transform tankTrans, Vector3 firePoint)
    {
        Vector3 direction = firePoint - tankTrans.position;
        Vector3 viewForward = TankCamera.Instance.MainCamTs.forward;
        direction.y = 0f;
        viewForward.y = 0f;
        if (direction == Vector3.zero || viewForward == Vector3.zero)
            return;

        // The shot's direction in the camera's view: ahead is 0 degrees, right is 90.
        Vector3 local = Quaternion.Inverse(Quaternion.LookRotation(viewForward)) * direction;
        float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
        HitArrow.localRotation = Quaternion.Euler(0f, 0f, -angle);
        HitArrow.gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HideLater());
    }

    private IEnumerator HideLater()
    {
        yield return new WaitForSeconds(SHOW_TIME);
        HitArrow.gameObject.SetActive(false);
    }
}
