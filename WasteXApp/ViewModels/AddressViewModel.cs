using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WasteXApp.Models;
using WasteXApp.Views;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The children of one address directory node (the top level for null), filtered by a search
    /// keyword and loaded a page at a time.
    /// </summary>
    public class AddressViewModel : BaseViewModel
    {
        const int PageSize = 30;

        readonly AddressNode _parent;
        string _keyword;
        bool _hasMoreNodes = true;
        bool _noData;

        public AddressViewModel(AddressNode parent)
        {
            _parent = parent;
            Title = parent?.Name ?? "Adresse auswählen";
            SearchBarPlaceholder = parent == null ? "Ort suchen" : "Suchen in " + parent.Name;
            NoDataMessage = "Es wurden keine passenden Einträge gefunden.";

            LoadItemsCommand = new Command(async keyword => await LoadItemsAsync(keyword as string));

            // The last row in view loads the next page; only rows of this view model's page count.
            MessagingCenter.Subscribe<Addresses, AddressNode>(this, "LoadAddressNodes", (page, node) =>
            {
                if (page.BindingContext == this && node != null && node == AddressNodes.LastOrDefault() && _hasMoreNodes)
                    LoadItemsCommand.Execute(null);
            });
        }

        public string SearchBarPlaceholder { get; }
        public ObservableCollection<AddressNode> AddressNodes { get; } = new ObservableCollection<AddressNode>();
        public string NoDataMessage { get; }

        public bool NoData
        {
            get => _noData;
            set => SetProperty(ref _noData, value);
        }

        /// <summary>
        /// Set before LoadItemsCommand to replace the list with the keyword's results; otherwise
        /// the command adds the next page of the current query.
        /// </summary>
        public bool NewQuery { get; set; }

        public ICommand LoadItemsCommand { get; }

        async Task LoadItemsAsync(string keyword)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            HasError = false;
            try
            {
                if (NewQuery)
                {
                    NewQuery = false;
                    _keyword = keyword;
                    AddressNodes.Clear();
                }

                var nodes = await App.UnitOfWork.AddressNodesWebRepo.GetChildrenAsync(_parent?.Id ?? 0, _keyword, AddressNodes.Count, PageSize);
                foreach (var node in nodes)
                    AddressNodes.Add(node);
                _hasMoreNodes = nodes.Count == PageSize;
            }
            catch (Exception exception)
            {
                App.Log.Error(exception.ToString());
                HasError = true;
            }
            finally
            {
                NoData = !HasError && AddressNodes.Count == 0;
                IsBusy = false;
            }
        }
    }
}
