/*
 * Makes the Escape key act like a press of this UIButton: while the cross-promo overlay is hidden,
 * it calls the button's configured method and, for panel-change buttons, performs the panel
 * switch.
 */
using MelriLor.Core;
using MelriLor.CrossPromo;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UIButtonBackButtonHandler : MonoBehaviour
{
	UIButton m_button;

	void Start()
	{
		m_button = GetComponent<UIButton>();
	}

	void Update()
	{
		if (!Singleton<CrossPromo>.Instance.IsShowing && Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_button.scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(m_button.methodToInvoke))
			{
				m_button.scriptWithMethodToInvoke.Invoke(m_button.methodToInvoke, 0f);
			}
			if (m_button is UIBtnChangePanel)
			{
				UIBtnChangePanel btn = m_button as UIBtnChangePanel;
				btn.DoPanelChange();
			}
		}
	}
}
