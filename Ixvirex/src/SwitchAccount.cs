/*
 * Inspector-assigned references only: a grid layout, a prefab and a button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchAccount : MonoBehaviour 
{
    public GridLayoutGroup Grid;
    public GameObject Prefab;
    public Button ClearBtn;
}
