/*
 * Builds five named UI controls once in Start, then each frame turns clicks on the add button into
 * a counter shown in a text control, pulses that button's alpha and ends by calling
 * UISystem.Update.
 */
using UnityEngine;

public class UISystemDemo : MonoBehaviour
{
    float time;
    int m_Count;
    UIControl_Button m_AddButton;
    
    void Start ()
    {
        UISystem.Initialise();
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_Background"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Stats_ButtonAdd"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("MenuBar_MainMenuButton"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Heart_LevelText"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Demo_Checkbox"));
        // Cached because Update polls this button every frame.
        m_AddButton = (UIControl_Button)UISystem.GetControlByName("Stats_ButtonAdd");
        UISystem.GetControlByName("Stats_Background").SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
    }
 
    void Update()
    {
        if (m_AddButton.Clicked())
        {
            UIControl_Text text = (UIControl_Text)UISystem.GetControlByName("Heart_LevelText");
            UIControl_Checkbox box = (UIControl_Checkbox)UISystem.GetControlByName("Demo_Checkbox");
            
            if (box != null && box.IsChecked())
            {
                // m_Count starts at 0, so ticked clicks keep it at 0 until an unticked click adds
                // one; then 1 doubles to 2, 4.
                m_Count *= 2;
            }
            else
            {
                m_Count++;
            }
            text.SetText("" + m_Count);
        }
        
        time += Time.deltaTime;
        
        UIControl iControl = UISystem.GetControlByName("Stats_ButtonAdd");
        // Alpha |cos(time)| runs between 0 and 1, repeating every pi seconds.
        iControl.SetColour(new Color(1, 1, 0, Mathf.Abs(Mathf.Cos(time))));
        
        UISystem.Update();
    }
}
