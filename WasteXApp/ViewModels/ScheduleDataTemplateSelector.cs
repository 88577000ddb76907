using WasteXApp.Models;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The special row (the collection notes) gets SpecialTemplate, every collection day DefaultTemplate.
    /// </summary>
    public class ScheduleDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate SpecialTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ((EventDay)item).IsSpecial ? SpecialTemplate : DefaultTemplate;
        }
    }
}
