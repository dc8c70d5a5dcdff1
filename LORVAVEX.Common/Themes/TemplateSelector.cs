using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Common.Themes
{
    /// <summary>
    /// Odpowiada za wybranie odpowiedniego szablonu w zależności od checkbox/radiobox
    /// </summary>
    public class TemplateSelector : DataTemplateSelector
    {       
        /// <summary>
        /// Szblon ObjRadio jest to szablon jeżeli właściwość Radio jest true
        /// </summary>
        public object ObjRadio { get; set; }
        /// <summary>
        /// Szblon ObjNotRadio jest to szablon jeżeli właściwość Radio jest false
        /// </summary>
        public object ObjNotRadio { get; set; }

        /// <summary>
        /// Właściwość do wyboru odpowiedniego szablonu
        /// </summary>
        public bool Radio { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
           
            // Item and container are ignored. The choice depends only on Radio, so every item in
            // one list gets the same kind of template.
            var o = Radio ? ObjRadio : ObjNotRadio;           

            // A template that is not a DataTemplate fails this cast. Null passes through, and WPF
            // then shows the item with its default display.
            return (DataTemplate)o;
        }
    }
}
