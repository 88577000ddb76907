/*
 * Lists address nodes one level of a hierarchy at a time. Tapping a node that is not last opens a
 * new page for that node's children. Tapping a last node stores its id and a display name in the
 * app properties, saves them, restarts upgrade prefetching, raises the address-changed event and
 * returns to the root page. Search input reloads the list through the view model's load command.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using WasteXApp.Extensions;
using WasteXApp.Models;
using WasteXApp.ViewModels;

namespace WasteXApp.Views
{
    public partial class Addresses : ContentPage
    {
        /// <summary>
        /// Yields null if the binding context is anything other than an AddressViewModel, which
        /// OnAppearing guards against.
        /// </summary>
        AddressViewModel ViewModel => BindingContext as AddressViewModel;
        AddressNode parentNode { get; set; }

        public Addresses(AddressNode parentNode = null)
        {
            InitializeComponent();

            // Set parent node
            this.parentNode = parentNode;

            // Set binding
            this.BindingContext = new AddressViewModel(parentNode);
            // Must run after BindingContext is set, because ViewModel is null before that.
            this.noDataLabel.Text = this.ViewModel.NoDataMessage;

            // Bind event listener on list view
            this.listView.ItemTapped += ListView_ItemTapped;
            // As each row scrolls into view, its node is published under "LoadAddressNodes" with
            // this page as sender.
            this.listView.ItemAppearing += (sender, e) =>
            {
                MessagingCenter.Send(this, "LoadAddressNodes", (e.Item as AddressNode));
            };
        }

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var node = listView.SelectedItem as AddressNode;

            if (node != null)
            {
                // IsLast ends the drill-down; any other node pushes a child page with itself as
                // parent.
                if (node.IsLast)
                {
                    // Set address id
                    App.Current.Properties["AddressId"] = node.Id;

                    // Parent node address name
                    if (!string.IsNullOrWhiteSpace(this.parentNode?.Name))
                    {
                        // Allready on node level, combine street and number
                        if (Regex.IsMatch(node.Name, @"^\d+"))
                        {
                            // Leading digits mean the node is a house number, e.g. parent "Main
                            // St" and node "12a" give "Main St 12a".
                            App.Current.Properties["AddressName"] = this.parentNode.Name + " " + node.Name;
                        }
                        // Use the name of the street if node name is the same
                        else if(node.Name.ToLower() != "alle straßen" && !node.Name.Equals(this.parentNode.Name))
                            App.Current.Properties["AddressName"] = node.Name + ", " + this.parentNode.Name;
                        else
                            App.Current.Properties["AddressName"] = this.parentNode.Name;
                    }
                    else
                    {
                        App.Current.Properties["AddressName"] = node.Name;
                    }
                    // Runs before the save, so the earlier waste type choice is not persisted with
                    // the new address.
                    App.Current.Properties.Remove("SelectedWasteTypes");
                    await App.Current.SavePropertiesAsync();

                    // Reset prefetching of upgrade
                    await App.Instance.ResetUpgradePreparation();

                    // Start prefetching for app upgrade
                    App.Instance.PrepareUpgrade().FireAndForgetSafeAsync();

                    // Address has been changed, etc. Publish message center event
                    App.AppEvents.OnAddressChanged();
                    
                    // Runs only after the save, the reset and the event, so the root page sees the
                    // new address.
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await Navigation.PushAsync(new Addresses(node));
                }
                
                // Unselect
                listView.SelectedItem = null;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // Only load again if there was nothing there before
            if (ViewModel == null || ViewModel.IsBusy || ViewModel.AddressNodes.Count > 0)
                return;

            ViewModel.LoadItemsCommand.Execute(null);
        }

        private void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            var searchBar = sender as SearchBar;
            var keyword = searchBar.Text;

            // Set before Execute so the load is treated as a fresh query rather than a
            // continuation.
            ViewModel.NewQuery = true;
            ViewModel.LoadItemsCommand.Execute(keyword);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text reloads with a null keyword, the same as the first unfiltered
            // load.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                ViewModel.NewQuery = true;
                ViewModel.LoadItemsCommand.Execute(null);
            }
        }
    }
}
