/*
 * Backs a form that either creates a company record or edits an existing one. Init picks the mode
 * from its argument and adds the ten detail entries that the other methods read and write by
 * position. CompanyCommand fills the form from a choice: stored companies matching the typed name
 * or an open-data registry lookup in create mode, and a registry refresh in edit mode. Address
 * typing goes through FindPlaceCommand, which cancels the previous place autocomplete request and
 * refills Locations, while PickPlaceCommand fetches the chosen place's details. SaveCommand checks
 * the email format and that a name is present, then updates the edited or picked record, or
 * inserts a new one and opens its detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Newtonsoft.Json;
using ZENRERO.DataModels;
using ZENRERO.DataStore;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.Models;
using ZENRERO.Models.DataObjects;
using ZENRERO.Models.WebServiceResults;
using ZENRERO.Resources;
using ZENRERO.Services.Abstraction;
using ZENRERO.Services.Implementation;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Form state shared by every command: the bound address properties, the ten CompanyDetails
    /// slots, and which record a save writes to (existingCompany, CompanyAzure, or none, which
    /// means insert).
    /// </summary>
    public class NewCompanyPageModel : BaseViewModel
    {
        /// <summary>
        /// Latitude, longitude, place id and place description are set only by a place pick in
        /// ExecutePickPlaceCommandAsync.
        /// </summary>
        double? _latitude;
        double? _longitude;
        string _placeId;
        string _placeLocation;
        /// <summary>
        /// Scratch values rebuilt on each place pick. Only locality, country and postal code are
        /// then copied into the bound properties.
        /// </summary>
        string _streetNumber;
        string _street;
        string _locality;
        string _postalCode;
        string _country;
        /// <summary>
        /// Backing fields for the bound Locality, PostalCode and Country. They are filled by a
        /// place pick, a search choice or the edited company, and they are read on save.
        /// </summary>
        string _localityValue;
        string _postalCodeValue;
        string _countryValue;

        public string Locality
        {
            get { return _localityValue; }
            set
            {
                if (string.Equals(_localityValue, value, StringComparison.Ordinal))
                    return; // Guard for clean set

                _localityValue = value;

                RaisePropertyChanged(nameof(Locality));
            }
        }

        public string PostalCode
        {
            get { return _postalCodeValue; }
            set
            {
                if (string.Equals(_postalCodeValue, value, StringComparison.Ordinal))
                    return; // Guard for clean set

                _postalCodeValue = value;

                RaisePropertyChanged(nameof(PostalCode));
            }
        }

        public string Country
        {
            get { return _countryValue; }
            set
            {
                if (string.Equals(_countryValue, value, StringComparison.Ordinal))
                    return; // Guard for clean set

                _countryValue = value;

                RaisePropertyChanged(nameof(Country));
            }
        }

        /// <summary>
        /// Suggestions from place autocomplete. FirePlacesSearch clears and refills this same
        /// instance rather than replacing it, so a bound list receives item change events.
        /// </summary>
        ObservableCollection<PlaceLocation> _locations = new ObservableCollection<PlaceLocation>();
        readonly IPlaceService _placeService;

        public ObservableCollection<PlaceLocation> Locations
        {
            get { return _locations; }
            set
            {
                _locations = value;
                RaisePropertyChanged(nameof(Locations));
            }
        }


        /// <summary>
        /// Source for the latest autocomplete request. PerformSearch cancels it and replaces it on
        /// every new search, so only the newest request can fill Locations.
        /// </summary>
        CancellationTokenSource _cancel = null;
        public bool IsVisibleListView
        {
            get { return _isVisibleListView; }
            set
            {
                _isVisibleListView = value;
                RaisePropertyChanged(nameof(IsVisibleListView));
            }
        }

        bool _isVisibleListView;

        /// <summary>
        /// SearchText is both the autocomplete query and the street line: it is saved as Street1
        /// and overwritten with the picked place name or a stored street.
        /// </summary>
        string searchText;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// The single place service is used both for autocomplete (GetResult) and for the details
        /// of a picked suggestion (GetResultDetail).
        /// </summary>
        public NewCompanyPageModel()
        {
            _placeService = new PlaceService();
        }

        /// <summary>
        /// Name of the last picked place. A search string equal to it starts no search, so text set
        /// by a pick does not reopen the suggestion list.
        /// </summary>
        string pickedPlaceName = string.Empty;

        public bool IsAddressComplementVisible
        {
            get { return _IsAddressComplementVisible; }
            set
            {
                if (_IsAddressComplementVisible == value)
                    return;

                _IsAddressComplementVisible = value;
                RaisePropertyChanged(nameof(IsAddressComplementVisible));
            }
        }

        bool _IsAddressComplementVisible;
        /// <summary>
        /// Set in Init. It chooses the CompanyCommand branch and whether GetAdditionalData loads a
        /// record.
        /// </summary>
        bool isNewCreation;
        object _CompanyObject;
        /// <summary>
        /// Stored company chosen from the search in create mode. ResetCompany clears it, and a
        /// typed or open-data choice therefore leads to an insert.
        /// </summary>
        Company CompanyAzure;
        /// <summary>
        /// Record passed to Init in edit mode, and null in create mode.
        /// </summary>
        Company existingCompany;

        public object CompanyObject
        {
            get { return _CompanyObject; }
            set
            {
                if (Equals(_CompanyObject, value))
                    return;

                _CompanyObject = value;
                RaisePropertyChanged(nameof(CompanyObject));
            }
        }

        public Command BackCommand
        {
            get
            {
                // The modal flag passed to PopPageModel matches how the page was opened: non-modal
                // when it came from the contact list tab, modal otherwise, and animated in both
                // cases.
                return new Command(async () =>
                {

                    if (PreviousPageModel is ContactListTab2PageModel)
                    {
                        await CoreMethods.PopPageModel(null, false, true);
                    }
                    else
                    {
                        await CoreMethods.PopPageModel(null, true, true);

                    }
                });
            }
        }

        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (!string.IsNullOrEmpty(CompanyDetails[0].Text) && !(new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Match(CompanyDetails[0].Text).Success))
                    {
                        await CoreMethods.DisplayAlert("Erreur", "L'email n'est pas au bon format. Merci de corriger", "Ok");
                    }
                    else
                    {
                        // A name made only of spaces counts as missing, so the record is neither
                        // created nor updated.
                        if (!string.IsNullOrWhiteSpace(CompanyLabel))
                        {
                            // existingCompany is set only in Init; a stored company picked from the
                            // search in create mode (CompanyAzure) is updated as well, not copied.
                            if (existingCompany != null || CompanyAzure != null)
                            {
                                await UpdateCompany(existingCompany ?? CompanyAzure);
                            }
                            else
                            {
                                await CreateCompany();
                            }
                        }
                        else
                        {
                            await CoreMethods.DisplayAlert("Erreur", "Il faut qu'à minima le champs Société soit rempli", "Ok");
                        }
                    }
                });
            }

        }

        /// <summary>
        /// The command parameter is the text typed in the company field. A non-string parameter
        /// arrives as null.
        /// </summary>
        public Command CompanyCommand => new Command(async (obj) => {

            if (isNewCreation)
            {
                await AddCompanie(obj as string);
            }
            else
            {
                await UpdateCompanie(obj as string);
            }
         
        });

        public Command ResetCompanyCommand => new Command((obj) =>
        {
            ResetCompany();
        });

        /// <summary>
        /// Clears address, all ten detail slots and the stored company picked from the search.
        /// CompanyLabel and CompanyDetectedLabel are kept.
        /// </summary>
        private void ResetCompany()
        {
            CompanyAzure = null;
            SearchText = null;
            PostalCode = null;
            Locality = null;
            Country = null;
            CompanyDetails[0].Text = null;
            CompanyDetails[1].Text = null;
            CompanyDetails[2].Text = null;
            CompanyDetails[3].Text = null;
            CompanyDetails[4].Text = null;
            CompanyDetails[5].Text = null;
            CompanyDetails[6].Text = null;
            CompanyDetails[7].Text = null;
            CompanyDetails[8].Text = null;
            CompanyDetails[9].Text = null;
        }

        private async Task AddCompanie(string obj)
        {
            string action;
            // Stored companies matching the typed text are listed first in the sheet, before the
            // two add choices.
            var result = await StoreManager.CompanyStore.SearchCompany(obj);
            if (result != null && result.Any())
            {
                var actions = result.Select(res => res.Name).ToList();
                actions.Add($"Ajouter la société {obj}");
                actions.Add($"Ajouter la société {obj} depuis openData");
                // The sheet returns the text of the tapped option, or "Annuler" when cancelled,
                // and the branches below compare that text with the exact strings built here.
                action = await CoreMethods.DisplayActionSheet("Société", "Annuler", null, actions.ToArray());

            }
            else
            {
                action = await CoreMethods.DisplayActionSheet("Société", "Annuler", null, $"Ajouter la société {obj}", $"Ajouter la société {obj} depuis openData");
            }

            // Manual add: the fields are cleared and only the typed name is kept, so a save
            // inserts a new company.
            if (action == $"Ajouter la société {obj}")
            {
                ResetCompany();
                CompanyLabel = obj;
                CompanyDetectedLabel = obj;

            }
            else if (action == $"Ajouter la société {obj} depuis openData")
            {
                // The fields are cleared before the registry lookup. A cancel or an empty result
                // still leaves the form cleared, and CompanyLabel keeps its earlier value.
                ResetCompany();
                // The registry is searched for the typed text.
                var resultsOpenData = await StoreManager.CompanyStore.SearchCompanyFromOpenData(obj);
                // With no registry result, nothing further happens and no message is shown.
                if (resultsOpenData != null && resultsOpenData.Any())
                {
                    var actionsOpenData = resultsOpenData.Select(res => res.Name).ToList();
                    var actionOpenData = await CoreMethods.DisplayActionSheet("Société", "Annuler", null, actionsOpenData.ToArray());
                    if (actionOpenData != "Annuler")
                    {
                        CompanyLabel = actionOpenData;
                        CompanyDetectedLabel = actionOpenData;
                        // When several registry results share the chosen name, the first one
                        // supplies the fields.
                        var company = resultsOpenData.Where(x => x.Name == actionOpenData).First();
                        SearchText = company.fields.l4_normalisee;
                        Locality = company.fields.libcom;
                        Country = company.fields.l7_normalisee;
                        PostalCode = company.fields.codpos;
                        IsAddressComplementVisible = true;
                        // The registry supplies only slots 4 to 9. Email, phones and web stay
                        // empty from the reset.
                        CompanyDetails[4].Text = company.fields.siret;
                        CompanyDetails[5].Text = company.fields.libnj;
                        CompanyDetails[6].Text = company.fields.apet700;
                        CompanyDetails[7].Text = company.fields.libapen;
                        CompanyDetails[8].Text = company.fields.sous_classe;
                        CompanyDetails[9].Text = company.fields.libtefen;
                    }
                }
            }
            else if (action != "Annuler")
            {
                ResetCompany();
                // Keeping the chosen record in CompanyAzure makes SaveCommand update it instead of
                // inserting a copy. Among stored companies with the same name, the first wins.
                CompanyAzure = result.Where(x => x.Name == action).First();
                CompanyLabel = CompanyAzure.Name;
                CompanyDetectedLabel = CompanyAzure.Name;
                SearchText = CompanyAzure.Street1;
                Locality = CompanyAzure.City;
                Country = CompanyAzure.Country;
                PostalCode = CompanyAzure.ZipCode;
                IsAddressComplementVisible = true;
                CompanyDetails[0].Text = CompanyAzure.Email;
                CompanyDetails[1].Text = CompanyAzure.Phone;
                CompanyDetails[2].Text = CompanyAzure.Mobile;
                CompanyDetails[3].Text = CompanyAzure.Web;
                CompanyDetails[4].Text = CompanyAzure.Siret;
                CompanyDetails[5].Text = CompanyAzure.StatutJuridique;
                CompanyDetails[6].Text = CompanyAzure.Ape;
                CompanyDetails[7].Text = CompanyAzure.ApeLibelle;
                CompanyDetails[8].Text = CompanyAzure.ApeSousClasse;
                CompanyDetails[9].Text = CompanyAzure.Effectif;
            }


        }
        private async Task UpdateCompanie(string obj)
        {
            // The option shows CompanyDetectedLabel, while the registry search below uses
            // CompanyLabel, the current content of the name field.
            var action = await CoreMethods.DisplayActionSheet("Société", "Annuler", null, "Modifier la société manuellement", $"Modifier {CompanyDetectedLabel} depuis openData");
            if (action == "Modifier la société manuellement")
            {
                // Manual edit leaves every field as it is, and the user edits the entries
                // directly.
                return;
            }
            if (action == $"Modifier {CompanyDetectedLabel} depuis openData")
            {
                // The fields stay as they are: a picked result replaces the address and slots 4-9,
                // and email, phones and web are kept; cancelling changes nothing.
                var resultsOpenData = await StoreManager.CompanyStore.SearchCompanyFromOpenData(CompanyLabel);
                if (resultsOpenData != null && resultsOpenData.Any())
                {
                    var actionsOpenData = resultsOpenData.Select(res => res.Name).ToList();
                    var actionOpenData = await CoreMethods.DisplayActionSheet("Société", "Annuler", null, actionsOpenData.ToArray());
                    if (actionOpenData != "Annuler")
                    {
                        CompanyLabel = actionOpenData;
                        CompanyDetectedLabel = actionOpenData;
                        var company = resultsOpenData.Where(x => x.Name == actionOpenData).First();
                        SearchText = company.fields.l4_normalisee;
                        Locality = company.fields.libcom;
                        Country = company.fields.l7_normalisee;
                        PostalCode = company.fields.codpos;
                        IsAddressComplementVisible = true;
                        CompanyDetails[4].Text = company.fields.siret;
                        CompanyDetails[5].Text = company.fields.libnj;
                        CompanyDetails[6].Text = company.fields.apet700;
                        CompanyDetails[7].Text = company.fields.libapen;
                        CompanyDetails[8].Text = company.fields.sous_classe;
                        CompanyDetails[9].Text = company.fields.libtefen;
                    }
                }

            }
        }

        /// <summary>
        /// The command starts the detail lookup for the tapped suggestion and returns without
        /// waiting for it.
        /// </summary>
        public ICommand PickPlaceCommand => new Command<PlaceLocation>((place) => ExecutePickPlaceCommandAsync(place));


        private void ExecuteFindPlaceCommand(string searchString)
        {
            // A null string or one shorter than three characters hides and empties the list. For
            // example, "Pa" clears it, "Par" searches, and the exact name of the last pick does
            // nothing.
            if (searchString?.Length >= 3 && searchString != pickedPlaceName)
            {
                IsVisibleListView = true;
                // PerformSearch queries with SearchText rather than with the command argument.
                PerformSearch();

            }
            else
            {
                IsVisibleListView = false;
                Locations.Clear();
            }
        }

        public ICommand FindPlaceCommand => new Command<string>(ExecuteFindPlaceCommand);

        private void PerformSearch()
        {
            try
            {
                // The previous request is cancelled before a new one starts, so its late answer
                // fails the check in FirePlacesSearch.
                if (_cancel != null && !_cancel.IsCancellationRequested)
                    _cancel.Cancel();

                // The source also cancels itself after 30 seconds, so an answer slower than that
                // is dropped as well.
                _cancel = new CancellationTokenSource(TimeSpan.FromSeconds(30));

                FirePlacesSearch(_placeService.GetResult(SearchText), _cancel);
            }
            catch (TaskCanceledException)
            {
                // User kept typing, and we cancelled the last search
            }
        }

        private async void FirePlacesSearch(Task<Result> resultTask, CancellationTokenSource cancellation)
        {
            try
            {
                // The token applies only to starting Task.Run. Once running, the returned service
                // task is awaited without being cancelled, so a result that comes back after a
                // newer search has cancelled this one is dropped.
                var autocompleteResult = await Task.Run(() => resultTask, cancellation.Token);

                // A null result, or one from a cancelled or timed-out source, leaves the current
                // suggestions untouched.
                if (autocompleteResult != null && !cancellation.IsCancellationRequested)
                {
                    // The list is emptied before adding, so suggestions from an earlier query are
                    // not mixed with the new ones.
                    Locations.Clear();

                    // The Where runs lazily during the loop. Each prediction is therefore checked
                    // against the entries already added in this pass, after the clear.
                    foreach (Prediction item in autocompleteResult.predictions.Where(newItem => Locations.All(oldItem => oldItem.Id != newItem.id)))
                    {
                        Locations.Add(new PlaceLocation() { Id = item.place_id, Location = item.description });
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // User kept typing, and we cancelled the last search
            }
            catch (Exception)
            {
                // The search failed (no network, server error): the suggestions stay as they are.
            }
        }

        /// <summary>
        /// Address parts are read by component type. A type missing from the result stays empty.
        /// </summary>
        private async Task ExecutePickPlaceCommandAsync(PlaceLocation place)
        {
            // The picked suggestion's place id selects the full place record, which carries the
            // name, the coordinates and the address components.
            var placeDetail = await _placeService.GetResultDetail(place.Id);
            // Storing the picked name stops the find command from searching again for the text set
            // just below.
            pickedPlaceName = placeDetail.Result.Name;
            SearchText = placeDetail.Result.Name;
            _latitude = placeDetail.Result.Geometry.Location.Lat;
            _longitude = placeDetail.Result.Geometry.Location.Lng;
            _placeId = place.Id;
            _placeLocation = place.Location;
            var addressComponents = placeDetail.Result.AddressComponents;
            IsVisibleListView = false;
            // Scratch parts are cleared first, so a part missing from this place does not keep the
            // value from the previous pick.
            _streetNumber = _street = _locality = _country = _postalCode = null;

            // A component can carry several types. For example, one typed "locality" and
            // "political" sets _locality, and if two components share a type, the later one wins.
            foreach (var component in addressComponents)
            {
                foreach (var type in component.Types)
                {
                    if (type == "street_number")
                        _streetNumber = component.LongName;
                    if (type == "route")
                        _street = component.LongName;
                    if (type == "locality")
                        _locality = component.LongName;
                    if (type == "country")
                        _country = component.LongName;
                    if (type == "postal_code")
                        _postalCode = component.LongName;
                }
            }

            // Locality, country and postal code are published, and the address block is shown even
            // when some of them are null.
            Locality = _locality;
            Country = _country;
            PostalCode = _postalCode;
            IsAddressComplementVisible = true;
        }


        /// <summary>
        /// Ten positional slots, created in Init: 0 email, 1 office phone, 2 mobile, 3 web, 4
        /// Siret, 5 legal status, 6 APE, 7 APE label, 8 APE subclass, 9 headcount. Every index read
        /// or write assumes Init has already added them.
        /// </summary>
        public ObservableCollection<DataModels.CompanyDynamicEntry> CompanyDetails { get { return _CompanyDetails; } set { if (Equals(_CompanyDetails, value)) return; _CompanyDetails = value; RaisePropertyChanged(nameof(ResetCompanyCommand)); RaisePropertyChanged(nameof(CompanyDetails)); } }
        private ObservableCollection<DataModels.CompanyDynamicEntry> _CompanyDetails = new ObservableCollection<CompanyDynamicEntry>();

        private string _CompanyLabel;

        /// <summary>
        /// CompanyLabel is saved as the company Name and is the text searched in edit-mode registry
        /// lookups. The search choices always set it together with CompanyDetectedLabel.
        /// </summary>
        public string CompanyLabel { get { return _CompanyLabel; } set { if (string.Equals(_CompanyLabel, value, StringComparison.Ordinal)) return;    _CompanyLabel = value; RaisePropertyChanged(nameof(CompanyLabel)); } }


        private string _CompanyStreet;

        public string CompanyStreet { get { return _CompanyStreet; } set { if (string.Equals(_CompanyStreet, value, StringComparison.Ordinal)) return;      _CompanyStreet = value; RaisePropertyChanged(nameof(CompanyStreet)); } }


        private string _CompanyZipCode;

        public string CompanyZipCode { get { return _CompanyZipCode; } set { if (string.Equals(_CompanyZipCode, value, StringComparison.Ordinal)) return; _CompanyZipCode = value; RaisePropertyChanged(nameof(CompanyZipCode)); } }


        private string _CompanyCity;

        public string CompanyCity { get { return _CompanyCity; } set { if (string.Equals(_CompanyCity, value, StringComparison.Ordinal)) return; _CompanyCity = value; RaisePropertyChanged(nameof(CompanyCity)); } }


        private string _CompanyCountry;

        public string CompanyCountry { get { return _CompanyCountry; } set { if (string.Equals(_CompanyCountry, value, StringComparison.Ordinal)) return; _CompanyCountry = value; RaisePropertyChanged(nameof(CompanyCountry)); } }


        private string _CompanyDetectedLabel;

        /// <summary>
        /// CompanyDetectedLabel holds the last name set by Init or a search choice, and it appears
        /// in the edit-mode registry option.
        /// </summary>
        public string CompanyDetectedLabel { get { return _CompanyDetectedLabel; } set { if (string.Equals(_CompanyDetectedLabel, value, StringComparison.Ordinal)) return; _CompanyDetectedLabel = value; RaisePropertyChanged(nameof(CompanyDetectedLabel)); } }


        /// <summary>
        /// Loads the record given to Init into the form in edit mode. It must run after the ten
        /// detail slots are added, or the index writes would fail.
        /// </summary>
        private void GetAdditionalData()
        {
            if (!isNewCreation)
            {
                CompanyLabel = existingCompany.Name;
                CompanyDetectedLabel = existingCompany.Name;
                SearchText = existingCompany.Street1;
                Locality = existingCompany.City;
                Country = existingCompany.Country;
                PostalCode = existingCompany.ZipCode;
                IsAddressComplementVisible = true;
                CompanyDetails[0].Text = existingCompany.Email;
                CompanyDetails[1].Text = existingCompany.Phone;
                CompanyDetails[2].Text = existingCompany.Mobile;
                CompanyDetails[3].Text = existingCompany.Web;
                CompanyDetails[4].Text = existingCompany.Siret;
                CompanyDetails[5].Text = existingCompany.StatutJuridique;
                CompanyDetails[6].Text = existingCompany.Ape;
                CompanyDetails[7].Text = existingCompany.ApeLibelle;
                CompanyDetails[8].Text = existingCompany.ApeSousClasse;
                CompanyDetails[9].Text = existingCompany.Effectif;
                
            }
        }

        private bool _IsProfessional;
        public bool IsProfessional
        {
            get { return _IsProfessional; }
            set
            {
                if (_IsProfessional == value)
                    return;

                _IsProfessional = value;
                RaisePropertyChanged(nameof(IsProfessional));
            }
        }

        /// <summary>
        /// The given record is changed in place before the store call. If UpdateAsync reports
        /// failure, the object still holds the edited values and the page stays open with an error
        /// alert.
        /// </summary>
        private async Task<Company> UpdateCompany(Company company)
        {
            // The loading toast is hidden right after the store call, before either navigating
            // back or showing the error.
            ToastService.ShowLoading(AppResources.UpdatingCompany);
            company.Name = CompanyLabel;
            company.Country = Country;
            company.City = Locality;
            company.ZipCode = PostalCode;
            // The street line saved is SearchText, the text of the address field after a pick or a
            // search choice.
            company.Street1 = SearchText;
            company.Email = CompanyDetails[0].Text;
            company.Phone = CompanyDetails[1].Text;
            company.Mobile = CompanyDetails[2].Text;
            company.Web = CompanyDetails[3].Text;
            company.Siret = CompanyDetails[4].Text;
            company.StatutJuridique = CompanyDetails[5].Text;
            company.Ape = CompanyDetails[6].Text;
            company.ApeLibelle = CompanyDetails[7].Text;
            company.ApeSousClasse = CompanyDetails[8].Text;
            company.Effectif = CompanyDetails[9].Text;

            // On success, the updated record is passed back as data when the page is popped.
            var success = await StoreManager.CompanyStore.UpdateAsync(company);
            ToastService.HideLoading();
            if (success)
            {
                // Popped as BackCommand does: the contact list opened it without modal animation.
                await CoreMethods.PopPageModel(company, !(PreviousPageModel is ContactListTab2PageModel), true);
            }

            else
            {
                ShowErrorMessage();
            }
            return null;
        }

        /// <summary>
        /// Builds a new record from the form, with detail fields taken by slot position as in
        /// UpdateCompany.
        /// </summary>
        private async Task<Company> CreateCompany()
        {
            var company = new Company()
            {
                Name = CompanyLabel,
                Street1 = SearchText,
                City = Locality,
                ZipCode = PostalCode,
                Country = Country,
                Email = CompanyDetails[0].Text,
                Phone = CompanyDetails[1].Text,
                Mobile = CompanyDetails[2].Text,
                Web = CompanyDetails[3].Text,
                Siret = CompanyDetails[4].Text,
                StatutJuridique = CompanyDetails[5].Text,
                Ape = CompanyDetails[6].Text,
                ApeLibelle = CompanyDetails[7].Text,
                ApeSousClasse = CompanyDetails[8].Text,
                Effectif = CompanyDetails[9].Text,
            };

            ToastService.ShowLoading(AppResources.CreatingCompany);
            // On success, the new record is handed to the detail page.
            var success = await StoreManager.CompanyStore.InsertAsync(company, true);
            ToastService.HideLoading();
            if (success)
            {
                await CoreMethods.PushPageModel<CompanyDetailPageModel>(company, false, true);
                // This form is removed after the detail page is pushed, so going back from the
                // details does not return to the filled-in form.
                CoreMethods.RemoveFromNavigation<NewCompanyPageModel>(false);
            }

            else
            {
                ShowErrorMessage();
            }
            return null;
        }

        /// <summary>
        /// The alert is started without being awaited, so Create and Update return while it is
        /// still shown.
        /// </summary>
        async void ShowErrorMessage()
        {
            await CoreMethods.DisplayAlert(AppResources.Error, AppResources.NotEntertainRequest, AppResources.Ok);
        }

        private bool NewCompanie { get { return _NewCompanie; } set { if (_NewCompanie == value) return; _NewCompanie = value; RaisePropertyChanged(nameof(NewCompanie)); } }

        private bool _NewCompanie;

        /// <summary>
        /// Init decides the mode. A Company argument means editing that record, and any other
        /// value, including null, means creating a new one. SaveCommand later chooses update or
        /// insert from existingCompany.
        /// </summary>
        public override void Init(object initData)
        {
            // The ten detail entries below are appended on each call, and their order fixes the
            // slot positions the other methods use.
            base.Init(initData);
            if (initData is Company)
            {
                // Edit mode shows the address block at once, since the record already has an
                // address.
                isNewCreation = false;
                IsAddressComplementVisible = true;
                Title = string.Format("{0}", AppResources.Company);
                existingCompany = (Company)initData;
            }
            else
            {
                isNewCreation = true;
                // Create mode starts with an empty form and a hidden address block, which appears
                // after a pick or a search choice.
                Title = string.Format("{0} {1}", AppResources.New, AppResources.Company);
            }

            // Email, phone and web entries get matching keyboards, and the six registry entries
            // use the default one.
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Email", Keyboard = Keyboard.Email });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Tel. Bureau", Keyboard = Keyboard.Telephone });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Tel. Mobile", Keyboard = Keyboard.Telephone });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Web", Keyboard = Keyboard.Url });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Siret", });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Statut juridique", });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "APE", });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "APE libéllé", });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "APE sous classe", });
            CompanyDetails.Add(new CompanyDynamicEntry { Placeholder = "Effectifs", });
            // Runs last because it writes into the slots added just above.
            GetAdditionalData();
        }
    }
}
