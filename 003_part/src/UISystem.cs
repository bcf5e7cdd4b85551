/*
 * A static registry of all live controls, sorted into groups by texture name; a control with no
 * texture name goes to the default texture's group. AddControl finds or creates the group for a
 * control. Lookups, removals and notifications pass through the groups in creation order and stop
 * at the first one that answers. Update first drops and shuts down empty groups, then updates the
 * rest. Shutdown and Initialise both shut every group down and then drop those left empty. Font
 * loading also lives here and clamps requested sizes to a shared range.
 */
using System;
using UnityScript.Lang;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class UISystem
{
    [NonSerialized()]
    static string m_DefaultTextureName = "UISystem/Textures/controls";
    [NonSerialized()]
    static int s_MaxFontSize = 28;
    [NonSerialized()]
    static int s_MinFontSize = 14;
    [NonSerialized()]
    static UnityScript.Lang.Array s_ControlGroups = new UnityScript.Lang.Array();

    public UISystem()
    {
    }

    public static void AddControl(UIControl c)
    {
        if (!RuntimeServices.EqualityOperator(c, null))
        {
            string tName;
            int i;
            if (c.GetTextureName() == null || c.GetTextureName() == string.Empty)
                tName = m_DefaultTextureName;
            else
                tName = c.GetTextureName();
            // A linear scan by texture name; the first group with a matching name takes the
            // control.
            for (i = 0; i < s_ControlGroups.length; i++)
            {
                UISystemControlGroup cg;
                cg = s_ControlGroups[i] as UISystemControlGroup;
                if (cg.GetTextureName() == tName)
                {
                    // No duplicate check here; AddControl_Unique adds one by first scanning every
                    // group.
                    cg.AddControl(c);
                    return;
                }
            }
            UISystemControlGroup newCG;
            newCG = new UISystemControlGroup(tName);
            s_ControlGroups.Add(newCG);
            newCG.AddControl(c);
        }
    }

    public static void AddControl_Unique(UIControl c)
    {
        if (!IsControlAdded(c))
        {
            AddControl(c);
        }
    }

    public static UIControl GetControlByName(string name)
    {
        int i;
        UISystemControlGroup cg;
        UIControl c;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            // Groups are searched in creation order, so a name used in two groups finds the
            // control in the earlier group.
            c = cg.GetControlByName(name);
            if (!RuntimeServices.EqualityOperator(c, null))
            {
                return c;
            }
        }
        return null;
    }

    public static bool RemoveControl(UIControl el)
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            if (cg.RemoveControl(el))
            {
                return true;
            }
        }
        return false;
    }

    public static bool RemoveControlByName(string name)
    {
        UIControl c;
        c = GetControlByName(name);
        // False when no control has that name, or when no group removes it.
        return !RuntimeServices.EqualityOperator(c, null) && RemoveControl(c);
    }

    public static bool IsControlAdded(UIControl el)
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            if (cg.IsControlAdded(el))
            {
                return true;
            }
        }
        return false;
    }

    public static bool RemoveGroup(UISystemControlGroup g)
    {
        int i;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            if (RuntimeServices.EqualityOperator(s_ControlGroups[i], g))
            {
                // The group is shut down before it leaves the list; groups are matched by runtime
                // equality.
                g.Shutdown();
                s_ControlGroups.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static void RemoveAllControls()
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            // Empties each group but keeps it; the next Update or RemoveEmptyGroups drops the
            // empty groups.
            cg.RemoveAllControls();
        }
    }

    public static void RemoveEmptyGroups()
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            if (cg.GetControlCount() == 0)
            {
                cg.Shutdown();
                s_ControlGroups.RemoveAt(i);
                // RemoveAt shifts later groups down, so the scan starts again from 0 after the
                // loop's increment, and no group is skipped.
                i = -1;
            }
        }
    }

    public static void Update()
    {
        int i;
        UISystemControlGroup cg;
        // Empty groups are dropped before updating, so a group emptied in the last frame gets no
        // Update.
        RemoveEmptyGroups();
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            cg.Update();
        }
    }

    public static void Shutdown()
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            cg.Shutdown();
        }
        // Only groups that have no controls after shutting down are removed from the list.
        RemoveEmptyGroups();
    }

    public static void NotifyContentsChanged()
    {
        int i;
        UISystemControlGroup cg;
        for (i = 0; i < s_ControlGroups.length; i++)
        {
            cg = s_ControlGroups[i] as UISystemControlGroup;
            cg.NotifyContentsChanged();
        }
    }

    public static void Initialise()
    {
        // Initialising is the same as shutting down, so any earlier groups are cleared first.
        Shutdown();
    }

    public static Vector2 GetScreenRes()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    public static UIControl CreateAndAddControl(string controlDefName)
    {
        var c = UIControlFactory.Instance().CreateControl(controlDefName);
        if (!RuntimeServices.EqualityOperator(c, null))
        {
            // If the factory returns null, nothing is added and null is returned.
            AddControl(c);
        }
        return c;
    }

    public static bool ButtonClicked(string buttonName)
    {
        UIControl_Button b;
        b = UISystem.GetControlByName(buttonName) as UIControl_Button;
        // False when no control has that name or the control is not a button.
        return !RuntimeServices.EqualityOperator(b, null) && b.Clicked();
    }

    public static UnityEngine.Font LoadBestFont(string name, int size)
    {
        UnityEngine.Font f = null;
        // Min is applied before max, so if min is set above max the result is max. With min 30,
        // max 28 and size 10, the size becomes 30 and then 28.
        if (size < s_MinFontSize)
        {
            size = s_MinFontSize;
        }
        if (size > s_MaxFontSize)
        {
            size = s_MaxFontSize;
        }
        // Name "Main" with size 40 clamps to 28 and loads the resource "UISystem/Fonts/Main_28".
        string fontName = RuntimeServices.op_Addition((RuntimeServices.op_Addition("UISystem/Fonts/", name)), "_") + size;
        f = (UnityEngine.Font)Resources.Load(fontName, typeof(UnityEngine.Font));
        if (f == null)
            Debug.LogError("Error loading font: " + name);
        return f;
    }

    public static int MaxFontSize()
    {
        return s_MaxFontSize;
    }

    public static int MinFontSize()
    {
        return s_MinFontSize;
    }

    public static void SetMaxFontSize(int s)
    {
        // The new limits are not checked against each other and apply only to fonts loaded later.
        s_MaxFontSize = s;
    }

    public static void SetMinFontSize(int s)
    {
        s_MinFontSize = s;
    }

}
