/*
 * Edits, creates and deletes one stored vehicle through bindable properties and MvvmCross
 * commands. Initialize must run first: it fills the make and model lists that the text-hint
 * setters filter into suggestions, and it loads the vehicle named by the navigation parameter
 * inside a read-only scope. Save validates the input, copies the properties onto a new or loaded
 * entity in a writable scope and commits. It then starts a background sync, reloads the vehicle
 * sensor's configuration and closes with the vehicle's id. Delete asks for confirmation, may
 * refuse, then removes the vehicle, may switch the current vehicle, syncs and closes with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model.Vehicle;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;

using MvvmCross.Commands;
using MvvmCross.Logging;

namespace selmelia.Core.ViewModels.Vehicle
{
    /// <summary>
    /// The int? result returned to the caller on close is the saved vehicle's id, or null after
    /// cancel or delete.
    /// </summary>
    public class VehicleDetailViewModel : BaseViewModel<VehicleDetailViewModel.NavigationParameters, int?>
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;
        private readonly ISyncService _syncService;
        private readonly ISelmeliaApiService _selmeliaApiService;
        private readonly IMakesService _makesService;
        /// <summary>
        /// Created on first read of DeleteCommand and then reused.
        /// </summary>
        private IMvxCommand _deleteCommand;
        private bool isAdd;
        /// <summary>
        /// Both lists hold only names copied from the makes service; they stay empty until
        /// Initialize runs, so hints typed earlier produce no suggestions.
        /// </summary>
        private List<Model.Vehicle.Make> makes;
        /// <summary>
        /// Holds the models of every make flattened together, so model suggestions are not narrowed
        /// by the chosen make.
        /// </summary>
        private List<Model.Vehicle.Model> models;
        private string name;
        private bool _isInLoginContentActivity;
        private string make;
        private string makeTextHint;
        private List<TextViewModel> makeSuggestions;
        private TextViewModel selectedMake;
        private string model;
        private string modelTextHint;
        private List<TextViewModel> modelSuggestions;
        private TextViewModel selectedModel;
        private Dictionary<StrokeOption, string> strokes;
        private StrokeOption? stroke;
        private Dictionary<int, string> cylinders;
        private int? cylinder;
        private Dictionary<CombustionOption, string> combustions;
        private CombustionOption combustion;
        private string combustionText;
        private Dictionary<int, string> constructionYears;
        private int? constructionYear;
        private string constructionYearText;
        private string capacity;
        private string power;
        private string _lastBox;
        private bool _isDemoVehicle;
        
        
        public VehicleDetailViewModel(
            IDbContextScopeFactory scopeFactory, 
            IVehicleDataRepository vehicleDataRepository,
            ISelmeliaBoxService selmeliaBoxService,
            IAlertService alertService,
            ISyncService syncService,
            ISelmeliaApiService selmeliaApiService,
            IMakesService makesService)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;
            _syncService = syncService;
            _selmeliaApiService = selmeliaApiService;
            _makesService = makesService;

            SaveCommand = new MvxAsyncCommand(SaveAsync);
            CancelCommand = new MvxAsyncCommand(CancelAsync);

            makes = new List<Model.Vehicle.Make>();
            models = new List<Model.Vehicle.Model>();

            // Only these cylinder counts can be picked; each key maps to its own digits as display
            // text.
            Cylinders = new List<int> { 1, 2, 3, 4, 5, 6, 8, 10, 12, 16 }
                .ToDictionary(x => x, x => x.ToString());
            // Range(1900, Y - 1900) yields the years 1900 through Y - 1, where Y is the current
            // UTC year. The current year itself is not a key.
            ConstructionYears = Enumerable.Range(1900, DateTime.UtcNow.Year - 1900)
                .ToDictionary(x => x, x => x.ToString());
            // Stroke and combustion pickers get one entry per enum value, so every defined value
            // has display text. The Combustion setter relies on that lookup.
            Strokes = Enum.GetValues(typeof(StrokeOption)).Cast<StrokeOption>()
                .ToDictionary(x => x, x => x.ToDisplayString());
            Combustions = Enum.GetValues(typeof(CombustionOption)).Cast<CombustionOption>()
                .ToDictionary(x => x, x => x.ToDisplayString());
        }
        
        /// <summary>
        /// Gives null both when there is no parameter and when the parameter's Id is -1. A null Id
        /// is the marker for a new vehicle throughout Save and Delete.
        /// </summary>
        private int? Id
        {
            get
            {
                if (Parameter?.Id != -1)
                {
                    return Parameter?.Id;
                }

                return null;
            }
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsInLoginContentActivity
        {
            get => _isInLoginContentActivity;
            set => SetProperty(ref _isInLoginContentActivity, value);
        }

        public string Make
        {
            get => make;
            set => SetProperty(ref make, value);
        }

        public string MakeTextHint
        {
            get => makeTextHint;
            // Suggestions are cleared on every assignment. A blank value returns early and keeps
            // the previous hint stored. No change notification is raised for the hint itself.
            set
            {
                SetMakeSuggestionsEmpty();
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                makeTextHint = value;
                
                SetMakeSuggestionsEmpty();

                // Case-insensitive substring match against the makes list, which Initialize fills
                // from the stored makes.
                var filteredMakes = makes.Where(m => m.Name.ToUpper().Contains(makeTextHint.ToUpper())).ToList();

                if (filteredMakes.Any())
                {
                    // When nothing matches, MakeSuggestions stays as the empty list set above
                    // rather than null.
                    MakeSuggestions = filteredMakes.Select(x => new TextViewModel
                    {
                        Text = x.Name
                    }).ToList();
                }
            }
        }

        public List<TextViewModel> MakeSuggestions
        {
            get => makeSuggestions;
            set => SetProperty(ref makeSuggestions, value);
        }

        public TextViewModel SelectedMake
        {
            get => selectedMake;
            // Choosing a suggestion writes its Text into Make. Make, not the selection, is what
            // MapTo stores.
            private set
            {
                selectedMake = value;
                Make = value.Text;
                RaisePropertyChanged(() => SelectedMake);
            }
        }

        public string Model
        {
            get => model;
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        public string ModelTextHint
        {
            get => modelTextHint;
            // Same filtering as MakeTextHint, applied to the flattened models list.
            set
            {
                SetModelSuggestionsEmpty();
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                modelTextHint = value;
                
                SetModelSuggestionsEmpty();

                var filteredModels = models.Where(m => m.Name.ToUpper().Contains(modelTextHint.ToUpper())).ToList();

                if (filteredModels.Any())
                {
                    ModelSuggestions = filteredModels.Select(x => new TextViewModel
                    {
                        Text = x.Name
                    }).ToList();
                }
            }
        }

        public List<TextViewModel> ModelSuggestions
        {
            get => modelSuggestions;
            set
            {
                modelSuggestions = value;
                RaisePropertyChanged(() => ModelSuggestions);
            }
        }

        public TextViewModel SelectedModel
        {
            get => selectedModel;
            // Copies the chosen suggestion's Text into Model, which is the value saved.
            private set
            {
                selectedModel = value;
                Model = value.Text;
                RaisePropertyChanged(() => SelectedModel);
            }
        }

        public Dictionary<StrokeOption, string> Strokes
        {
            get => strokes;
            set
            {
                strokes = value;
                RaisePropertyChanged(() => Strokes);
            }
        }

        public StrokeOption? Stroke
        {
            get => stroke;
            set
            {
                // StrokeText is derived, so its change is announced only when SetProperty reports
                // that the stroke actually changed.
                if (SetProperty(ref stroke, value))
                {
                    RaisePropertyChanged(() => StrokeText);
                }
            }
        }

        /// <summary>
        /// Falls back to the placeholder text while no stroke is chosen, which is the state IsValid
        /// rejects.
        /// </summary>
        public string StrokeText => Stroke.HasValue && Strokes.ContainsKey(Stroke.Value)
            ? Strokes[Stroke.Value]
            : Strings.VehicleDetailNumberPickerDefaultText;

        public Dictionary<int, string> Cylinders
        {
            get => cylinders;
            set => SetProperty(ref cylinders, value);
        }

        public int? Cylinder
        {
            get => cylinder;
            set
            {
                // Like Stroke, CylinderText is re-announced only on a real change. The placeholder
                // shows while Cylinder is null.
                if (SetProperty(ref cylinder, value))
                {
                    RaisePropertyChanged(() => CylinderText);
                }
            }
        }

        public string CylinderText => Cylinder?.ToString() ?? Strings.VehicleDetailNumberPickerDefaultText;

        public Dictionary<CombustionOption, string> Combustions
        {
            get => combustions;
            set
            {
                combustions = value;
                RaisePropertyChanged(() => Combustions);
            }
        }

        public CombustionOption Combustion
        {
            get => combustion;
            // Always updates CombustionText from the Combustions lookup. The lookup is keyed by
            // every enum value in the constructor, so any defined option resolves.
            set
            {
                combustion = value;
                CombustionText = Combustions[combustion];
                RaisePropertyChanged(() => Combustion);
            }
        }

        public string CombustionText
        {
            get => combustionText;
            set
            {
                combustionText = value;
                RaisePropertyChanged(() => CombustionText);
            }
        }

        public Dictionary<int, string> ConstructionYears
        {
            get => constructionYears;
            set
            {
                constructionYears = value;
                RaisePropertyChanged(() => ConstructionYears);
            }
        }

        public int? ConstructionYear
        {
            get => constructionYear;
            set
            {
                constructionYear = value;
                RaisePropertyChanged(() => ConstructionYear);

                // Assigning null leaves ConstructionYearText at its previous value. For a new
                // vehicle that is the placeholder Initialize sets.
                if (value.HasValue)
                {
                    ConstructionYearText = value.Value.ToString();
                }
            }
        }

        public string ConstructionYearText
        {
            get => constructionYearText;
            set
            {
                constructionYearText = value;
                RaisePropertyChanged(() => ConstructionYearText);
            }
        }
        
        public string Capacity
        {
            get => capacity;
            set
            {
                capacity = value;
                RaisePropertyChanged(() => Capacity);
            }
        }
        
        public string Power
        {
            get => power;
            set
            {
                power = value;
                RaisePropertyChanged(() => Power);
            }
        }

        public string LastBox
        {
            get => _lastBox;
            set
            {
                _lastBox = value;
                RaisePropertyChanged(() => LastBox);
            }
        }

        public bool IsDemoVehicle
        {
            get => _isDemoVehicle;
            set
            {
                _isDemoVehicle = value;
                RaisePropertyChanged(() => IsDemoVehicle);
            }
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }
        
        public IMvxCommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new MvxAsyncCommand(HandleDeleteCommand));
        
        /// <summary>
        /// Lists makes first, so suggestions work for both new and existing vehicles, then fills
        /// the properties from the stored vehicle when Id has a value.
        /// </summary>
        public override async Task Initialize()
        {
            var storedMakes = await _makesService.ListMakes();
            this.makes = storedMakes.Select(m => new Model.Vehicle.Make { Name = m.Name }).ToList();
            this.models = storedMakes.SelectMany(m => m.Models).Select(m => new Model.Vehicle.Model { Name = m.Name }).ToList();

            // Loading needs only reads, so the scope is read-only and no SaveChanges happens here.
            using (_scopeFactory.CreateReadOnly())
            {
                if (Id.HasValue)
                {
                    Data.Entities.Vehicle vehicle = await _vehicleDataRepository.GetVehicleAsync(Id.Value);
                    
                    Name = vehicle.Name;
                    Make = vehicle.Make;
                    Model = vehicle.Model;
                    // These setters also refresh the derived StrokeText, CylinderText,
                    // CombustionText and ConstructionYearText.
                    Stroke = vehicle.Stroke;
                    Cylinder = vehicle.Cylinder;
                    Combustion = vehicle.Combustion;
                    ConstructionYear = vehicle.ConstructionYear;
                    Capacity = vehicle.Capacity;
                    Power = vehicle.Power;
                    // Keeps only the serial number of the last box, or null when the vehicle has
                    // none.
                    LastBox = vehicle.LastBox?.SerialNumber;
                    IsDemoVehicle = vehicle.IsDemoEntry;
                }
                else
                {
                    // A new vehicle never assigns Combustion or ConstructionYear, so their text
                    // fields are set to the picker placeholder directly. StrokeText and
                    // CylinderText compute their own placeholder.
                    var text = Strings.VehicleDetailNumberPickerDefaultText;
                    CombustionText = text;
                    ConstructionYearText = text;
                }
            }
        }

        private async Task SaveAsync()
        {
            // Only a missing stroke or cylinder blocks saving. An empty name, make or model
            // passes.
            if (!IsValid())
            {
                await _alertService.Show(Alert.CreateInfoAlert(Strings.VehicleDetailNotValidTitle,
                    Strings.VehicleDetailNotValidMessage));
                return;
            }

            Data.Entities.Vehicle vehicle;
            int vehicleId;
            
            using (IDbContextScope scope = _scopeFactory.Create())
            {
                // A null Id creates a fresh entity. Otherwise the stored one is loaded in the same
                // writable scope so that the mapped changes are tracked and committed.
                vehicle = Id == null ? new Data.Entities.Vehicle() : await _vehicleDataRepository.GetVehicleAsync(Id.Value);
                // A demo entry is closed with its own id without mapping or saving, so these edits
                // are never written to a demo vehicle.
                if (vehicle.IsDemoEntry) 
                {
                    await App.NavigationService.Close(this, vehicle.Id);
                    return;
                }

                // Mapping happens before AddVehicleAsync, so a new entity is added already filled
                // in.
                MapTo(vehicle);

                if (Id == null)
                {
                    await _vehicleDataRepository.AddVehicleAsync(vehicle);
                }

                await scope.SaveChangesAsync();
                // The id is read after SaveChangesAsync so that a newly added vehicle carries its
                // stored key when it is returned on close.
                vehicleId = vehicle.Id;
            }
            
            // StartSyncChanges is async void, so the sync runs in the background while the sensor
            // reload and close continue.
            StartSyncChanges();

            // Only a sensor of the vehicle-sensor type triggers a configuration reload on the box
            // service.
            Sensor vehicleSensor = vehicle?.Sensors?.FirstOrDefault(x => x.SensorType == SensorTypeOption.VehicleSensor);
            if (vehicleSensor != null)
            {
                await _selmeliaBoxService.ReloadSensorConfiguration(vehicleSensor.Id);
            }

            // The toast text is built from the make and model backing fields, for example "<make>
            // <model> " followed by the saved text.
            _alertService.ShowToast(make + " " + model + " " + Strings.Saved);
            await App.NavigationService.Close(this, vehicleId);
        }

        private void MapTo(Data.Entities.Vehicle vehicle)
        {
            vehicle.Name = Name;
            vehicle.Make = Make;
            vehicle.Model = Model;
            // The fallbacks Four and 2 apply only to null values. On the save path IsValid has
            // already ensured both are set.
            vehicle.Stroke = Stroke ?? StrokeOption.Four;
            vehicle.Cylinder = Cylinder ?? 2;
            vehicle.Combustion = Combustion;
            vehicle.ConstructionYear = ConstructionYear;
            vehicle.Capacity = Capacity;
            vehicle.Power = Power;

            // The edited serial number is written back only when the entity already has a last
            // box; no box is created here.
            if (vehicle.LastBox != null)
            {
                vehicle.LastBox.SerialNumber = LastBox;
            }
            // A successful save always clears the demo flag on the stored entity.
            vehicle.IsDemoEntry = false;
        }

        private async Task CancelAsync(CancellationToken cancellationToken)
        {
            // Closing with null tells the caller that nothing was saved.
            await App.NavigationService.Close(this, null);
        }

        private async Task HandleDeleteCommand()
        {
            // The confirmation message is formatted with the current Name.
            var alert = Alert.CreateYesNoAlert(Strings.AlertDeleteVehicleTitle, string.Format(Strings.AlertDeleteVehicleMessage, Name));
            var result = await _alertService.Show(alert);
            if (!result)
            {
                return;
            }

            await DeleteVehicle();

            // The view closes with null even when DeleteVehicle returned early, either because
            // deletion was refused or because the vehicle was not found.
            await App.NavigationService.Close(this, null);
        }
        
        private async Task DeleteVehicle()
        {
            // A new, unsaved vehicle has nothing to remove.
            if (Id == null)
            {
                return;
            }

            Data.Entities.Vehicle nextVehicle = null;
            
            using (IDbContextScope scope = _scopeFactory.Create())
            {
                List<Data.Entities.Vehicle> vehicles = await _vehicleDataRepository.ListVehiclesAsync(true);

                int currentId = Id.Value;
                Data.Entities.Vehicle vehicle = vehicles.FirstOrDefault(x => x.Id == currentId);
                if (vehicle == null)
                {
                    return;
                }

                // Deletion requires at least one other vehicle that is a demo entry or has a last
                // box. For example, with two vehicles where the other has neither, the info alert
                // is shown and nothing is removed.
                if (!vehicles.Where(v => v.Id != vehicle.Id).Any(v => v.IsDemoEntry || v.LastBox != null))
                {
                    await _alertService.Show(Alert.CreateInfoAlert(Strings.AlertDeleteVehicleTitle, Strings.DeleteDemoVehicleNotPossible));
                    return;
                }
                
                selmelia.Core.App.Log.Info($"User deleted vehicle {vehicle.Id}");

                _vehicleDataRepository.RemoveVehicle(vehicle);

                await scope.SaveChangesAsync();

                // The replacement is picked from the list loaded before removal, excluding the
                // deleted id. The check above guarantees a qualifying vehicle exists whenever the
                // deleted one was current.
                if (Helpers.Settings.CurrentVehicleId == Id)
                {
                    nextVehicle = vehicles.FirstOrDefault(x => (x.LastBox != null || x.IsDemoEntry) && x.Id != Id.Value);
                }
            }

            if (nextVehicle != null)
            {
                if (Helpers.Settings.CurrentVehicleId == Id)
                {
                    // Switching the current vehicle happens after the scope is disposed, once the
                    // removal is committed.
                    await _selmeliaBoxService.SelectVehicle(this, nextVehicle.Id);    
                }
            }

            // Sync is started after any vehicle switch, and it starts whether or not the current
            // vehicle changed.
            StartSyncChanges();
        }

        private bool IsValid()
        {
            return Cylinder != null && Stroke != null;
        }

        private void SetMakeSuggestionsEmpty()
        {
            MakeSuggestions = new List<TextViewModel>();
        }

        private void SetModelSuggestionsEmpty()
        {
            ModelSuggestions = new List<TextViewModel>();
        }

        private async void StartSyncChanges()
        {
            // Sync is skipped entirely when the API service reports no authenticated session.
            if (!_selmeliaApiService.IsAuthenticated)
            {
                return;
            }

            // As an async void method, any exception it lets escape would not reach a caller, so
            // sync failures are caught and logged here.
            try
            {
                await _syncService.SyncAsync();
            }
            catch (Exception e)
            {
                App.Log.Error(e, "Sync failed");
            }
        }
        
        /// <summary>
        /// Passed to this view model as Parameter. Any Id other than -1 is loaded and edited as an
        /// existing vehicle.
        /// </summary>
        public class NavigationParameters
        {
            /// <summary>
            /// If -1 a new vehicle will be created. 
            /// </summary>
            public int Id { get; set; }

            public bool IsAdd { get; set; }
        }
    }
}
