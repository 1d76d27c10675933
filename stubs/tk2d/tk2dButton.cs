// Stand-in for 2D Toolkit (tk2d): buttons and the camera. Not the plugin's code: written from what
// the game calls. No pointer hit-testing: a click is made with TriggerClick, which raises the
// button's events and sends messageName to targetObject, as a scene's button would.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public static bool pAllButtonsBlocked;

	public GameObject targetObject;
	public string messageName = "";
	public string buttonDownSprite = "";
	public string buttonUpSprite = "";
	public string buttonPressedSprite = "";
	public bool triggerOnMouseDownInsteadOfUp;
	public float targetScale = 1.1f;
	public float scaleTime = 0.05f;
	public float pressedWaitTime = 0.3f;
	public int pCustomValue;
	public bool pContrInpTriggerOnHoldDown;
	public tk2dButton[] pContrInpUp = new tk2dButton[0];
	public tk2dButton[] pContrInpDown = new tk2dButton[0];
	public tk2dButton[] pContrInpLeft = new tk2dButton[0];
	public tk2dButton[] pContrInpRight = new tk2dButton[0];
	private bool m_Hidden;

	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonPressedEvent;

	public bool IsTriggerable()
	{
		return enabled && !m_Hidden && gameObject.activeInHierarchy && !pAllButtonsBlocked;
	}

	public bool HasTriggerTarget()
	{
		return ButtonDownEvent != null || ButtonPressedEvent != null
			|| (targetObject != null && messageName != "");
	}

	/// <summary>A whole click: down, pressed, then the message to the target.</summary>
	public void TriggerClick()
	{
		if (!IsTriggerable())
			return;
		if (ButtonDownEvent != null)
			ButtonDownEvent(this);
		if (ButtonPressedEvent != null)
			ButtonPressedEvent(this);
		if (targetObject != null && messageName != "")
			targetObject.SendMessage(messageName);
	}

	public void ButtonHide() { m_Hidden = true; }
	public void ButtonShow() { m_Hidden = false; }
	public void ForceStart() { }
	public void ForceUpdateCollider() { }

	public void SetContrInpUp(params tk2dButton[] b) { pContrInpUp = b; }
	public void SetContrInpDown(params tk2dButton[] b) { pContrInpDown = b; }
	public void SetContrInpLeft(params tk2dButton[] b) { pContrInpLeft = b; }
	public void SetContrInpRight(params tk2dButton[] b) { pContrInpRight = b; }

	public void ResetContrInp()
	{
		pContrInpUp = new tk2dButton[0];
		pContrInpDown = new tk2dButton[0];
		pContrInpLeft = new tk2dButton[0];
		pContrInpRight = new tk2dButton[0];
	}
}

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera inst;
	public static bool pOptionsResolutionFullscreen;
	public static bool pResolutionMaximumIsEqualPixelPerfect;

	private void Awake()
	{
		inst = this;
	}

	public void UpdateCameraMatrix() { }
}
