/*
 * An IMGUI test harness for effects. Awake hands ContainerTs to the EffectMaker singleton, and
 * OnGUI draws two editable effect ids, placement buttons, and play and stop buttons inside
 * UI_Rect.
 */
using UnityEngine;

public class DemoCode : MonoBehaviour 
{
    #region Variable

    public Transform FollowTs;
    public Transform ContainerTs;
    public Animator OnceAni;
    public Animator LoopAni;
    private EffectMgr mEffectMgr;
    public Rect UI_Rect = new Rect();
    public string TestId = "e003";
    public string DefaultId = "E00001";

    #endregion Variable

    #region Method
    private void Awake()
    {        
        EffectMaker etMaker = EffectMaker.Instance;
        // Assigning the container in Awake puts it in place before any Start method runs.
        etMaker.ContainerTs = ContainerTs;
    }

    void OnGUI()
    {
        GUILayout.BeginArea(UI_Rect);
       
        TestId = GUILayout.TextField(TestId);
        DefaultId = GUILayout.TextField(DefaultId);

        if (GUILayout.Button("SetFixed"))
        {            
        }

        if (GUILayout.Button("SetFollow"))
        {            
        }

        if (GUILayout.Button("SetEmbed"))
        {            
        }

        GUILayout.Label("========");

        // The && evaluates Button first, so the button is still drawn even when mEffectMgr is
        // null.
        if (GUILayout.Button("Play") && (mEffectMgr != null))
        {            
        }

        if (GUILayout.Button("Stop") && (mEffectMgr != null))
        {            
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Picks a point inside a sphere of radius 70 around the origin, then sets its height to 10.
    /// For example, (30, -50, 20) becomes (30, 10, 20).
    /// </summary>
    public static Vector3 GetRandomPoint()
    {
        float R = 70;
        Vector3 p = Random.insideUnitSphere * R;
        p.y = 10;
        return p;
    }
    #endregion Method
}
