using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Linq;
using DG.Tweening;

namespace JALTARIO
{
    /// <summary>
    /// The story's speech bubble. The entries of a level come from an XML file in Resources
    /// (&lt;Dialog id="n"&gt;text&lt;/Dialog&gt;). ShowDialog opens the bubble with an entry and
    /// ChangeText swaps the text inside it; nothing shows while the dialog is set inactive. Made on
    /// first use and kept across scenes; Instance and GetInstance() are the same object.
    /// </summary>
    public class DialogManager : MonoBehaviour
    {
        static DialogManager s_Instance;

        Dictionary<int, string> m_Dialogs = new Dictionary<int, string>();
        GameObject m_Root;
        Image m_Bubble;
        Text m_Text;

        public static DialogManager Instance
        {
            get { return GetInstance(); }
        }

        public static DialogManager GetInstance()
        {
            if (s_Instance == null)
            {
                GameObject o = new GameObject("[DialogManager]");
                DontDestroyOnLoad(o);
                s_Instance = o.AddComponent<DialogManager>();
            }
            return s_Instance;
        }

        void Awake()
        {
            // The bubble lies in the lower part of the screen and lets taps through.
            m_Root = new GameObject("Dialog");
            m_Root.transform.SetParent(transform);
            m_Root.transform.localScale = Vector3.one * 0.01f;
            m_Root.SetActive(false);
            m_Bubble = new GameObject("Bubble").AddComponent<Image>();
            m_Bubble.transform.SetParent(m_Root.transform);
            m_Bubble.transform.localScale = Vector3.one;
            (m_Bubble.transform as RectTransform).anchoredPosition = new Vector2(0, -350);
            (m_Bubble.transform as RectTransform).sizeDelta = new Vector2(600, 200);
            m_Bubble.raycastTarget = false;
            m_Bubble.gameObject.SetActive(false);
            m_Text = new GameObject("Text").AddComponent<Text>();
            m_Text.transform.SetParent(m_Bubble.transform);
            m_Text.transform.localScale = Vector3.one;
            m_Text.transform.localPosition = Vector3.zero;
            m_Text.raycastTarget = false;
        }

        /// <summary>
        /// Loads the entries of a level, e.g. "dialog/Dialog_Map.xml".
        /// </summary>
        public void InitDialog(string xmlPath)
        {
            m_Dialogs.Clear();
            TextAsset asset = Resources.Load<TextAsset>(xmlPath);
            foreach (XElement dialog in XDocument.Parse(asset.text).Root.Elements("Dialog"))
            {
                m_Dialogs[(int)dialog.Attribute("id")] = dialog.Value.Trim();
            }
        }

        public void SetActive(bool on)
        {
            m_Root.SetActive(on);
        }

        public bool GetActive()
        {
            return m_Root.activeSelf;
        }

        public void ShowDialog(int id)
        {
            m_Bubble.gameObject.SetActive(true);
            m_Bubble.transform.DOKill();
            m_Bubble.transform.localScale = Vector3.zero;
            m_Bubble.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            m_Text.text = m_Dialogs[id];
        }

        public void ChangeText(int id)
        {
            m_Text.text = m_Dialogs[id];
        }

        public void HideAll()
        {
            m_Bubble.transform.DOKill();
            m_Bubble.gameObject.SetActive(false);
            m_Text.text = "";
        }
    }
}
