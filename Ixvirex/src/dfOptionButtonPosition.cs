/*
 * Lets the player drag the movement control, the right-side buttons and the secondary panel, and
 * set their opacity. Awake wires the slider, drag and release events, and Start loads the layout
 * saved in Option. Each release clamps the control inside its parent and may send it back to where
 * the drag began. Save writes the layout into Option and hides the panel. Reset restores fixed
 * defaults without writing them.
 */
using UnityEngine;
using System.Collections.Generic;

public class dfOptionButtonPosition : MonoBehaviour
{
    public dfPanel ThisPanel;
    public dfSlider m_Opacity;
    public dfLabel m_Percent;
    public dfControl m_Control;
    public Transform m_ControlReference;
    public List<dfControl> m_RightBtn;
    public dfControl SPPanel;
    public dfControl m_Save;
    public dfControl m_Reset;

    private System.Action mLastEscapeDelegate;
    /// <summary>
    /// Position of the control when its latest drag started. CheckBtnOutBound restores it when the
    /// dropped control overlaps a right-side button.
    /// </summary>
    private Vector3 mVec3;
    void Awake()
    {
        vRegisterUI();
        mVec3 = Vector3.zero;
    }
    void Start()
    {
        // Shows the slider as a whole percent, so a value of 0.75 shows 75%.
        m_Percent.Text = string.Format("[color#00EEFF]{0:f0}%[/color]", m_Opacity.Value * 100);

        ThisPanel.RelativePosition = Vector3.zero;
        vLoad();
    }
    void mOpacity_ValueChanged(dfControl control, float alpha)
    {
        dfControl[] tControlList = m_Control.GetComponentsInChildren<dfControl>();
        // The alpha is clamped to between 0.01 and 1, so a slider at 0 still gives 0.01. Children
        // that carry a dfDragHandle keep their own opacity.
        alpha = Mathf.Clamp(alpha, 0.01f, 1.0f);

        foreach (var item in tControlList)
            if (item.GetComponent<dfDragHandle>() == null)
                item.Opacity = alpha;

        // Only the first two entries are set, so m_RightBtn needs at least two. vSave reads them
        // as the fire and telescope buttons.
        for (int i = 0; i < 2; i++)
            m_RightBtn[i].Opacity = alpha;

        SPPanel.Opacity = alpha;

        m_Percent.Text = string.Format("[color#00EEFF]{0:f0}%[/color]", m_Opacity.Value * 100);
    }

    void mSave_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        vSave();
    }
    void mReset_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        vLoad(true);
        SoundMgr.ClickSound();
    }
    void mControl_DragStart(dfControl control, dfDragEventArgs mouseEvent)
    {
        // The control is dimmed to half opacity while it is dragged. CheckBtnOutBound sets it back
        // when the control is released.
        control.Opacity = 0.5f;
        mVec3 = control.RelativePosition;
    }

    void vSave()
    {
        Option.ButtonOpacity = m_Opacity.Value;

        // The movement control is stored by its centre and the other controls by their corner. For
        // a 100x100 control at (130, 130), the stored value is (180, 180).
        Option.ControlButtonX = m_Control.RelativePosition.x + m_Control.Size.x / 2;
        Option.ControlButtonY = m_Control.RelativePosition.y + m_Control.Size.y / 2;

        Option.FireButtonX = m_RightBtn[0].RelativePosition.x;
        Option.FireButtonY = m_RightBtn[0].RelativePosition.y;

        Option.SeconderyButtonX = SPPanel.RelativePosition.x;
        Option.SeconderyButtonY = SPPanel.RelativePosition.y;

        Option.TelescopeX = m_RightBtn[1].RelativePosition.x;
        Option.TelescopeY = m_RightBtn[1].RelativePosition.y;

        ThisPanel.IsVisible = false;
    }
    void vLoad(bool loadDefaultPos = false)
    {
        m_Opacity.Value = loadDefaultPos ? 1.0f : Option.ButtonOpacity;
        // Reset centres the movement control on (180, 180) and places the others at fixed corners.
        // Option keeps its old values until Save.
        m_Control.RelativePosition = loadDefaultPos ? new Vector2(180 - m_Control.Size.x / 2, 180 - m_Control.Size.y / 2) : new Vector2(Option.ControlButtonX - m_Control.Size.x / 2, Option.ControlButtonY - m_Control.Size.y / 2);
        m_RightBtn[0].RelativePosition = loadDefaultPos ? new Vector2(75, 80) : new Vector2(Option.FireButtonX, Option.FireButtonY);
        SPPanel.RelativePosition = loadDefaultPos ? new Vector2(140, 225) : new Vector2(Option.SeconderyButtonX, Option.SeconderyButtonY);
        m_RightBtn[1].RelativePosition = loadDefaultPos ? new Vector2(225, 110) : new Vector2(Option.TelescopeX, Option.TelescopeY);
    }


    void vRegisterUI()
    {
        m_Opacity.ValueChanged += mOpacity_ValueChanged;
        // Every draggable control runs the same bounds check when the mouse is released.
        m_Control.MouseUp += (d, e) => { CheckBtnOutBound(d); };
        m_Control.DragStart += mControl_DragStart;

        SPPanel.MouseUp += (d, e) => { CheckBtnOutBound(d); };
        SPPanel.DragStart += mControl_DragStart;

        foreach (var btn in m_RightBtn)
        {
            btn.MouseUp += (d, e) => { CheckBtnOutBound(d); };
            btn.DragStart += mControl_DragStart;
        }
            

        m_Save.Click += mSave_Click;
        m_Reset.Click += mReset_Click;
    }

    void CheckBtnOutBound(dfControl df)
    {
        bool bOutBound = false;
        bool AllowMove = true;
        bool isSPPanel = df == SPPanel;

        df.Opacity = 1;

        dfControl tParent = df.Parent;

        var centerPoint = df.RelativePosition + (Vector3)df.Size/2;
        // The secondary panel must fit wholly inside its parent, so its far corner is tested.
        // Other controls only need their centre inside. For example, a 100-wide button at x 360 in
        // a 400-wide parent has its centre at 410, so x becomes 350.
        var cornerPoint = isSPPanel ? df.RelativePosition + (Vector3)df.Size : centerPoint;
        var xBase = df.RelativePosition.x;
        var yBase = df.RelativePosition.y;

        if (centerPoint.x < 0 || centerPoint.y < 0 || cornerPoint.x > tParent.Size.x || cornerPoint.y > tParent.Size.y)
            bOutBound = true;

        // A control past the left or top edge is placed at minus half its size, which puts its
        // centre on that edge.
        if (centerPoint.x < 0)
            xBase = -df.Size.x / 2;
        else if (cornerPoint.x > tParent.Size.x)
            xBase = isSPPanel ? tParent.Size.x - df.Size.x : tParent.Size.x - df.Size.x/2;

        if (centerPoint.y < 0)
            yBase = -df.Size.y / 2;
        else if (cornerPoint.y > tParent.Size.y)
            yBase = isSPPanel ? tParent.Size.y - df.Size.y : tParent.Size.y - df.Size.y/2;

        // Overlap is checked only when the parent pivots at the bottom right. The check skips the
        // dragged button itself and any control that is the parent of a right-side button.
        if (tParent.Pivot == dfPivotPoint.BottomRight)
        {
            for (int i = 0; i < m_RightBtn.Count; i++)
            {
                if (df == m_RightBtn[i] || df == m_RightBtn[i].Parent)
                    continue;

                // The control is moved to the clamped spot before the rectangles are compared, so
                // the overlap test uses its final position.
                if(bOutBound) df.RelativePosition = new Vector3(xBase, yBase, 0);

                if (df.GetScreenRect().Overlaps(m_RightBtn[i].GetScreenRect()))
                {
                    AllowMove = false;
                    break;
                }
            }
        }

        // On overlap, the control returns to its drag-start position. Otherwise it takes the
        // clamped position, which is the drop spot when nothing was out of bounds.
        df.RelativePosition = AllowMove ? new Vector3(xBase, yBase, 0) : mVec3;

        // Reapplies the slider opacity in place of the 1 set at the start of this method.
        mOpacity_ValueChanged(null, m_Opacity.Value);
    }
}
