/*
 * Builds one display item from a stored vehicle and handles selecting that vehicle and adding a
 * picture to it. From fills the text fields, replacing empty or "n/a" API values, and the private
 * constructor starts loading the stored picture in the background. Selecting runs the shared
 * command supplied by the list owner, then starts a sync when the API session is authenticated.
 * Adding a picture goes through several steps in order: the user chooses camera or library, a
 * chain of permissions is requested, the photo is taken or picked, and a GUID-named copy is
 * written under the documents folder. That copy's name is then stored on the vehicle and a sync is
 * started. Services are resolved from the Mvx container at call time rather than injected.
 */
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Alerts;
using selmelia.Core.Model;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using selmelia.Core.Resources;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Contracts.Extensions;
using System.IO;
using EntityFrameworkCore.DbContextScope;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using FileSystem = PCLStorage.FileSystem;

namespace selmelia.Core.ViewModels.Vehicle
{
    public class VehicleTeaserModel : BaseModel, IVehicleTeaserModel
    {
        private IFile _pictureFile;

        public int Id { get; private set; }
        public string Title { get; private set; }
        public string Subtitle { get; private set; }
        public string ConstructionYear { get; private set; }
        public string Cylinder { get; private set; }
        public string Capacity { get; private set; }
        public string Power { get; private set; }
        public bool IsDemo { get; set; }

        /// <summary>
        /// True when From found neither a usable make nor a usable model, for example when both are
        /// empty or "n/a".
        /// </summary>
        public bool HideTitle => string.IsNullOrEmpty(Title);
        public bool HideSubtitle => string.IsNullOrEmpty(Subtitle);

        /// <summary>
        /// Shared command supplied by the list owner; OnSelectVehicle passes this item to it.
        /// </summary>
        private readonly IMvxCommand<VehicleTeaserModel> _selectCommand;
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public IFile PictureFile
        {
            get { return _pictureFile; }
            set { SetProperty(ref _pictureFile, value); }
        }

        /// <summary>
        /// Built anew on every read. AddPictureCommand, by contrast, is cached, so its can-execute
        /// check stays on one instance.
        /// </summary>
        public IMvxCommand SelectVehicleCommand => new MvxAsyncCommand(OnSelectVehicle);
        private IMvxCommand _addPictureCommand;
        /// <summary>
        /// API value meaning no data; From treats it like an empty string for make, model and name.
        /// </summary>
        private const string ApiStringPlaceHolder = "n/a";

        public IMvxCommand AddPictureCommand => _addPictureCommand ?? (_addPictureCommand = new MvxAsyncCommand(HandleAddPictureCommand, CanHandleAddPictureCommand));

        public static VehicleTeaserModel From(IMvxCommand<VehicleTeaserModel> selectCommand, Data.Entities.Vehicle vehicle)
        {
            // Example: Make "VW" and Model "n/a" give make "VW" and an empty model. The join drops
            // empty parts, so Title becomes "VW" rather than "VW n/a" or "VW ".
            var model = !string.IsNullOrEmpty(vehicle.Model) && !vehicle.Model.Equals(ApiStringPlaceHolder) ? vehicle.Model : string.Empty;
            var make = !string.IsNullOrEmpty(vehicle.Make) && !vehicle.Make.Equals(ApiStringPlaceHolder) ? vehicle.Make : string.Empty;
            var titleNotEmptyAlternativesMake = string.Join(" ", new[] { make, model }.Where(t => !string.IsNullOrEmpty(t)));

            // Demo entries always show the demo caption as subtitle and ignore their stored name.
            // A missing year, capacity or power is shown as "-".
            var vehicleTeaserModel = new VehicleTeaserModel(selectCommand, vehicle.Picture)
            {
                Id = vehicle.Id,
                Title = titleNotEmptyAlternativesMake,
                Subtitle = vehicle.IsDemoEntry
                    ? Strings.DemoVehicle
                    : !string.IsNullOrEmpty(vehicle.Name) && !vehicle.Name.Equals(ApiStringPlaceHolder) ? vehicle.Name : string.Empty,
                ConstructionYear = vehicle.ConstructionYear?.ToString() ?? "-",
                Cylinder = vehicle.Cylinder.ToString(),
                Capacity = vehicle.Capacity.NullWhenEmpty() ?? "-",
                Power = vehicle.Power.NullWhenEmpty() ?? "-",
                IsSelected = false,
                IsDemo = vehicle.IsDemoEntry
            };

            return vehicleTeaserModel;
        }

        /// <summary>
        /// Private, so items come only from From. The picture load it starts is not awaited, so
        /// PictureFile may be set after From returns and is announced through a property change.
        /// </summary>
        private VehicleTeaserModel(IMvxCommand<VehicleTeaserModel> selectCommand, string imageName)
        {
            _selectCommand = selectCommand;
            StartLoadPictureFile(imageName);
        }

        private async Task OnSelectVehicle()
        {
            // Selection is handed to the shared command first; the sync starts only after that
            // call returns.
            _selectCommand.Execute(this);
            await StartSyncChanges();
        }

        private async Task StartSyncChanges()
        {
            var selmeliaApiService = Mvx.IoCProvider.Resolve<ISelmeliaApiService>();
            var syncService = Mvx.IoCProvider.Resolve<ISyncService>();
            // Without an authenticated API session, no sync is attempted.
            if (!selmeliaApiService.IsAuthenticated)
            {
                return;
            }
            try
            {
#pragma warning disable 4014
                syncService.SyncAsync();
#pragma warning restore 4014
            }
            catch (Exception e)
            {
                App.Log.Error(e, "Sync failed");
            }
        }

        /// <summary>
        /// Both sources request small photos without metadata. A null result, as when the user
        /// cancels, is treated by the caller as nothing chosen.
        /// </summary>
        private async Task<MediaFile> GetMediaFile(PhotoInputChoice photoInputChoice)
        {
            switch (photoInputChoice)
            {
                case PhotoInputChoice.Camera:
                    {
                        var options = new StoreCameraMediaOptions()
                        {
                            PhotoSize = PhotoSize.Small,
                            SaveMetaData = false
                        };
                        return await CrossMedia.Current.TakePhotoAsync(options);
                    }
                case PhotoInputChoice.Library:
                    {
                        var options = new PickMediaOptions()
                        {
                            PhotoSize = PhotoSize.Small,
                            SaveMetaData = false
                        };
                        return await CrossMedia.Current.PickPhotoAsync(options);
                    }
                default:
                    // Only Camera and Library are handled; any other value throws.
                    throw new ArgumentOutOfRangeException(nameof(photoInputChoice), photoInputChoice, null);
            }
        }

        private bool CanHandleAddPictureCommand()
        {
            // Demo vehicles cannot receive a picture.
            return !IsDemo;
        }

        private async Task HandleAddPictureCommand()
        {
            var alertService = Mvx.IoCProvider.Resolve<IAlertService>();
            var inputAlert = Alert<PhotoInputChoice?>.CreateAlert(Strings.ChoosePictureInputTitle, Strings.ChoosePictureInputMessage, null, new List<AlertAction<PhotoInputChoice?>>
            {
                new AlertAction<PhotoInputChoice?>(Strings.ChoosePictureInputCamera, AlertActionStyle.Default, PhotoInputChoice.Camera),
                new AlertAction<PhotoInputChoice?>(Strings.ChoosePictureInputStorage,AlertActionStyle.Default, PhotoInputChoice.Library),
                AlertAction<PhotoInputChoice?>.CancelAction()
            });

            // The cancel action carries no value, so a null choice ends the flow before any
            // permission is requested.
            var photoInputChoice = await alertService.Show(inputAlert);
            if (photoInputChoice == null)
            {
                return;
            }
            // The same fixed chain of permissions is requested for both sources: storage read,
            // photos, camera, storage write, then media. Each is requested only if the one before
            // was granted. The first denial therefore stops the chain after the single alert that
            // CheckPermission shows.
            var write = await CheckPermission<Permissions.StorageRead>();
            if (write)
            {
                write = await CheckPermission<Permissions.Photos>();
            }
            if (write)
            {
                write = await CheckPermission<Permissions.Camera>();
            }
            if (write)
            {
                write = await CheckPermission<Permissions.StorageWrite>();
            }
            if (write)
            {
                write = await CheckPermission<Permissions.Media>();
            }
            if (!write)
            {
                return;
            }
            var image = await GetMediaFile(photoInputChoice.Value);

            if (image == null)
            {
                return;
            }
            // PictureFile is pointed at the file the media plugin returned, while the database
            // receives the name of the copy written by SavePicture.
            var pictureFile = await FileSystem.Current.GetFileFromPathAsync(image.Path);
            // The copy gets a fresh GUID name ending in .jpg, so FileMode.CreateNew in SavePicture
            // does not meet an existing file. Only that name, not a full path, is stored on the
            // vehicle.
            await SavePictureAsync(SavePicture($"{Guid.NewGuid()}.jpg", image.GetStreamWithImageRotatedForExternalStorage(), "images"));
            PictureFile = pictureFile;
        }

        public string SavePicture(string name, Stream data, string location)
        {
            // The target folder is documents/vehicles/location, created when missing.
            // CreateDirectory also creates any missing parent folders.
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            string directoryPath = Path.Combine(documentsPath, "vehicles", location);

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            var filePath = Path.Combine(directoryPath, name);

            // The whole stream is buffered at once, so the stream must support Length. It is
            // disposed after reading.
            byte[] bArray = new byte[data.Length];
            // CreateNew throws an IOException if the file already exists, rather than overwriting
            // it.
            using (FileStream fs = new FileStream(filePath, FileMode.CreateNew))
            {
                using (data)
                {
                    data.Read(bArray, 0, (int)data.Length);
                }
                int length = bArray.Length;
                fs.Write(bArray, 0, length);
            }

            // Returns the name passed in, unchanged, and not the full path.
            return name;
        }

        private async Task<bool> CheckPermission<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var alertService = Mvx.IoCProvider.Resolve<IAlertService>();
            // Each permission is requested up to twice. If it is still not granted, an info alert
            // is shown and false is returned.
            var status = await Permissions.RequestAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }
            if (status == PermissionStatus.Granted)
            {
                return true;
            }
            await alertService.Show(Alert.CreateInfoAlert(Strings.PermissionsDenied, Strings.PermissionsPictureMessage));
            return false;
        }

        private async Task SavePictureAsync(string name)
        {
            // Resolved from the container at call time, because this model is created through From
            // without injected services.
            var scopeFactory = Mvx.IoCProvider.Resolve<IDbContextScopeFactory>();

            var vehicleDataRepository = Mvx.IoCProvider.Resolve<IVehicleDataRepository>();
            using (var scope = scopeFactory.Create())
            {
                // A writable scope is used. If no vehicle exists for this Id, the method throws
                // and nothing is saved.
                var vehicle = await vehicleDataRepository.GetVehicleAsync(Id);
                if (vehicle == null)
                {
                    throw new ArgumentNullException(nameof(vehicle));
                }
                vehicle.Picture = name;
                await scope.SaveChangesAsync();
            }
            // The sync is started only after the new picture name has been committed.
            await StartSyncChanges();
        }

        /// <summary>
        /// async void so the constructor can start it. Failures are only logged, and PictureFile
        /// stays unset.
        /// </summary>
        private async void StartLoadPictureFile(string imageName)
        {
            try
            {
                await LoadPictureFile(imageName);
            }
            catch (Exception e)
            {
                App.Log.Error("Load picture file at " + imageName + " failed with " + e.Message);
                App.Log.Trace(e.StackTrace);
            }
        }

        private async Task LoadPictureFile(string imageName)
        {
            // An empty picture name clears PictureFile. Otherwise the stored name is turned into a
            // local storage path by the extension method before the file is fetched.
            if (string.IsNullOrEmpty(imageName))
            {
                PictureFile = null;
                return;
            }
            var filePath = imageName.GetFileSystemCurrentLocalStoragePathToFile();
            var pictureFile = await FileSystem.Current.GetFileFromPathAsync(filePath);
            PictureFile = pictureFile;
        }
    }
}
