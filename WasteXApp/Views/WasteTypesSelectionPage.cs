/*
 * Shows the given waste types as list rows with an icon, a name and a switch, and keeps the user's
 * choice in the app properties under "SelectedWasteTypes" as a comma-separated list of IDs. The
 * constructor wraps each item with its image, then restores the stored choice or, if none is
 * stored, selects all. Only after that does it subscribe to each wrapper's change event, so each
 * later toggle rewrites and saves the stored list. When the page disappears after any such change,
 * it sends a "WasteTypesSelectionChanged" message once and resets the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using WasteXApp.Models;

namespace WasteXApp.Views
{
	public class WasteTypesSelectionPage<T> : ContentPage where T : WasteType
	{
		public List<WrappedSelection<T>> WrappedItems = new List<WrappedSelection<T>>();
		private bool selectionChanged = false;

		public WasteTypesSelectionPage(List<T> items)
		{
			// Blocks until the repository's image map is loaded; items with no entry in it get a
			// null image.
			var wasteTypesImageSource = Task.Run(async () => await App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource).Result;
			WrappedItems = items.Select(item => new WrappedSelection<T>(item, wasteTypesImageSource.TryGetValue(item.WasteTypeID, out var imageSource) ? imageSource : null, false)).ToList();

			// Row height scales with the device density factor, matching the 32-unit icons in the
			// template.
			var listView = new ListView
			{
				ItemsSource = WrappedItems,
				ItemTemplate = new DataTemplate(typeof(WrappedItemSelectionTemplate)),
				RowHeight = (int)(40 * App.Instance.DeviceInformation.ScreenScaledDensityFactor)
			};
			listView.ItemSelected += (sender, e) =>
			{
				// Clearing SelectedItem below raises ItemSelected again with null; this return
				// stops that second call from toggling the row back.
				if (e.SelectedItem == null)
				{
					return;
				}

				var item = (WrappedSelection<T>)e.SelectedItem;
				// Tapping a row flips its switch through the binding, and the deselect lets the
				// same row be tapped again.
				item.IsSelected = !item.IsSelected;
				((ListView)sender).SelectedItem = null; //de-select programmatically
			};

			Content = listView;
			Title = "Abfallarten";

			if (Application.Current.Properties.ContainsKey("SelectedWasteTypes"))
			{
				var selected = (string)Application.Current.Properties["SelectedWasteTypes"];
				// For example "3,7" yields parts 3 and 7; IDs are compared as strings, so only an
				// exact text match selects a row.
				var parts = selected.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var item in WrappedItems)
				{
					if (parts.Contains(item.Item.WasteTypeID.ToString()))
					{
						item.IsSelected = true;
					}
				}
			}
			else
			{
				SelectAll();
			}

			// Each toggled item saves; subscribed after the stored selection is applied, so only
			// the user's changes save.
			foreach (var item in WrappedItems)
				item.PropertyChanged += WrappedItem_PropertyChanged;
		}

		async void WrappedItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The whole selection is rewritten on each toggle; an empty selection removes the key,
			// so the next page build selects all again.
			var items = GetSelection();
			if (items.Any())
			{
				Application.Current.Properties["SelectedWasteTypes"] = string.Join(",", items.Select(x => x.WasteTypeID));
			}
			else
			{
				Application.Current.Properties.Remove("SelectedWasteTypes");
			}
			await Application.Current.SavePropertiesAsync();

			selectionChanged = true;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (selectionChanged)
			{
				MessagingCenter.Send(this, "WasteTypesSelectionChanged");
			}
			selectionChanged = false;
		}

		private void SelectAll()
		{
			foreach (var item in WrappedItems)
			{
				item.IsSelected = true;
			}
		}

		private void SelectNone()
		{
			foreach (var item in WrappedItems)
			{
				item.IsSelected = false;
			}
		}

		public List<T> GetSelection()
		{
			return WrappedItems.Where(item => item.IsSelected).Select(wrappedItem => wrappedItem.Item).ToList();
		}

		public class WrappedSelection<TItem> : System.ComponentModel.INotifyPropertyChanged where TItem : WasteType
		{
			public WrappedSelection(TItem item, ImageSource imageSource, bool isSelected)
			{
				Item = item;
				this.isSelected = isSelected;
				ImageSource = imageSource;
			}

			public TItem Item { get; }
			private bool isSelected;
			public ImageSource ImageSource { get; }

			public bool IsSelected
			{
				get
				{
					return isSelected;
				}
				set
				{
					// Setting the same value raises no event, so only real changes trigger a save.
					if (isSelected != value)
					{
						isSelected = value;
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsSelected"));
					}
				}
			}

			/// <summary>
			/// The empty delegate keeps PropertyChanged non-null, so raising it needs no null
			/// check.
			/// </summary>
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };
		}

		public class WrappedItemSelectionTemplate : ViewCell
		{
			public WrappedItemSelectionTemplate()
			{
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition {Width = GridLength.Auto},
						new ColumnDefinition {Width = GridLength.Star},
						new ColumnDefinition {Width = GridLength.Auto}
					},
					ColumnSpacing = 16,
					Padding = new Thickness(8, 0)
				};

				var device = App.Instance.DeviceInformation;
				var image = new Image
				{
					WidthRequest = 32 * device.ScreenScaledDensityFactor,
					HeightRequest = 32 * device.ScreenScaledDensityFactor,
					Aspect = Aspect.AspectFit,
					VerticalOptions = LayoutOptions.Center
				};
				image.SetBinding(Image.SourceProperty, nameof(WrappedSelection<T>.ImageSource));
				image.SetValue(Grid.ColumnProperty, 0);
				grid.Children.Add(image);

				var name = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				name.SetBinding(Label.TextProperty, $"{nameof(WrappedSelection<T>.Item)}.{nameof(WasteType.Name)}");
				name.SetValue(Grid.ColumnProperty, 1);
				grid.Children.Add(name);

				var toggle = new Switch();
				// The switch binding is two-way by default, so flipping it sets IsSelected and
				// triggers the save.
				toggle.SetBinding(Switch.IsToggledProperty, nameof(WrappedSelection<T>.IsSelected));
				toggle.SetValue(Grid.ColumnProperty, 2);
				grid.Children.Add(toggle);

				View = grid;
			}
		}
	}
}
