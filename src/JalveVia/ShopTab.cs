/*
 * Shop tab view with a title that shows in both its normal and its selected text labels; UI
 * validation requires both labels to be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalveVia
{
    public class ShopTab : MonoBehaviourUICheckable
    {
        protected override UICheck checkUIValidation(UICheck uiCheck)
        {
            return base.checkUIValidation(uiCheck).contains(m_normalText, "NormalText")
                                                  .contains(m_selectText, "SelectText");
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // One assignment writes the same title to the cached field and to both labels, so
                // the normal and selected states always read alike.
                m_selectText.text = m_normalText.text = _title = value;
            }
        }

        public Text m_normalText;

        public Text m_selectText;

        string _title = string.Empty;
    }
}
