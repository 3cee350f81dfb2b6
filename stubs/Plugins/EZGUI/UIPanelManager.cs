// Stand-in for the EZ GUI plug-in, not the plug-in itself: the panel manager. One panel is
// current; bringing in another dismisses it. Panels are named objects anywhere under the UI root,
// active or not. A change is printed as "[panel] <name> brought in" or "[panel] <name> dismissed".
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
    public static UIPanelManager instance;

    // The panels this manager hides at start, and the one it brings in then.
    public string[] panels = new string[0];
    public string initialPanel = "";

    private GameObject m_current;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        foreach (string panelName in panels)
        {
            if (panelName == initialPanel)
                continue;

            GameObject panel = FindPanel(panelName);
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }

        if (!string.IsNullOrEmpty(initialPanel))
        {
            BringIn(initialPanel);
        }
    }

    public void BringIn(string panelName)
    {
        if (string.IsNullOrEmpty(panelName))
            return;

        GameObject panel = FindPanel(panelName);
        if (panel == null)
        {
            Debug.LogWarning("UIPanelManager: no panel named " + panelName);
            return;
        }

        if (m_current != null && m_current != panel)
        {
            m_current.SetActive(false);
        }

        panel.SetActive(true);
        m_current = panel;
        Debug.Log("[panel] " + panelName + " brought in");
    }

    public void DismissImmediate()
    {
        if (m_current == null)
            return;

        m_current.SetActive(false);
        Debug.Log("[panel] " + m_current.name + " dismissed");
        m_current = null;
    }

    private GameObject FindPanel(string panelName)
    {
        GameObject root = Utils.GetRoot(gameObject);
        return FindByName(root.transform, panelName);
    }

    private static GameObject FindByName(Transform t, string objectName)
    {
        if (t.name == objectName)
            return t.gameObject;

        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = FindByName(t.GetChild(i), objectName);
            if (found != null)
                return found;
        }
        return null;
    }
}
