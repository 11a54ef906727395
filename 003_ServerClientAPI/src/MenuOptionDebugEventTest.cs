/*
 * Debug menu screen with serialized labels for an event trigger and three parameters; Start,
 * Update and the OK handler are empty, so only the back button acts, switching to the debug menu.
 */
using UnityEngine;

public class MenuOptionDebugEventTest : MonoBehaviour
{
    [SerializeField]
    private UILabel eventTriggerLabel;
    
    [SerializeField]
    private UILabel eventParam1Label;
    
    [SerializeField]
    private UILabel eventParam2Label;
    
    [SerializeField]
    private UILabel eventParam3Label;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnOkButton()
    {
    }

	public void OnBackButton()
	{
        // Returns to the option menu, after ChangeMenu's usual wait of 20 frames.
        Menu.MenuSubRoot.ChangeMenu(SceneDefine.eMenuType.DebugMenu, false, wait: 20);
	}
}
