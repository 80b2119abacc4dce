/*
 * Shows a tab whose normal and selected images both load from the single path held in ImagePath.
 * Setting the path reloads both images at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalveVia
{
    /// <summary>
    /// 带图片的Tab
    /// </summary>
    public class ImageTab : MonoBehaviourUICheckable
    {
        public Image m_normalImage;

        public Image m_selectImage;

        private string _title = string.Empty;

        public string ImagePath
        {
            get 
            {
                return _title; 
            }
            set
            {
                // The field is stored before updateImage because that method reads _title instead
                // of taking a parameter.
                _title = value;
                updateImage();
            }
        }

        private void updateImage()
        {
            BasicFunc.LoadImage(m_normalImage, _title);
            BasicFunc.LoadImage(m_selectImage, _title);
        }

        protected override UICheck checkUIValidation(UICheck uiCheck)
        {
            return base.checkUIValidation(uiCheck)
            .contains(m_normalImage, "NormalImage")
            .contains(m_selectImage, "SelectImage")
                ;
        }
    }


}
