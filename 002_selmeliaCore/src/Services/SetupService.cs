/*
 * Prepares the local database and the API client at startup, and creates a placeholder vehicle on
 * request. Setup first applies pending migrations. It then seeds base vehicle data and imports
 * makes in a second scope that it commits, and finally reads the stored user to authenticate the
 * API service. AddDefaultVehicle saves a vehicle with fixed defaults and returns its Id.
 */
using System.Threading.Tasks;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.ViewModels;
using selmelia.Data;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;

namespace selmelia.Core.Services
{
    internal class SetupService : ISetupService
    {
        private readonly IMakesService _makesService;
        private readonly IUserRepository _userRepository;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly ISelmeliaApiService _selmeliaApiService;

        public SetupService(IDbContextScopeFactory scopeFactory, IMakesService makesService, IUserRepository userRepository, IVehicleDataRepository vehicleDataRepository, ISelmeliaApiService selmeliaApiService)
        {
            _makesService = makesService;
            _userRepository = userRepository;
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _selmeliaApiService = selmeliaApiService;
        }

        public async Task Setup()
        {
            // First run all the migrations -- in its own scope and dispose the scope after that
            using (var scope = _scopeFactory.Create(DbContextScopeOption.JoinExisting))
            {
                await scope.DbContexts.Get<SelmeliaDbContext>().Database
                           .MigrateAsync();
            }

            // Opens only after the migration scope is disposed, so the seeding below works against
            // the migrated schema. Both seeding calls share this scope, and SaveChangesAsync
            // commits them together.
            using (var scope = _scopeFactory.Create(DbContextScopeOption.JoinExisting))
            {
                await _vehicleDataRepository.InitDataIfNeeded();

                await _makesService.ImportMakesFromJsonFile();

                await scope.SaveChangesAsync();
            }

            using (_scopeFactory.CreateReadOnly(DbContextScopeOption.JoinExisting))
            {
                var user = await _userRepository.GetUserAsync();


                // When no user is stored, the token passed is null.
                _selmeliaApiService.Authenticate(user?.ApiToken);
            }
        }

        public async Task<int> AddDefaultVehicle()
        {
            // Placeholder values, with empty strings for the text fields. Make uses the
            // standard-vehicle marker that VehiclesViewModel exposes.
            var defaultVehicle = new Vehicle
            {
                Name = "",
                Make = VehiclesViewModel.SelmeliaStandardVehicle,
                Model = "",
                Stroke = StrokeOption.Four,
                Cylinder = 4,
                Combustion = CombustionOption.Gasoline,
                ConstructionYear = 1979,
                Capacity = "",
                Power = ""
            };

            using (var scope = _scopeFactory.Create(DbContextScopeOption.JoinExisting))
            {
                await _vehicleDataRepository.AddVehicleAsync(defaultVehicle);

                await scope.SaveChangesAsync();

                // Read after SaveChangesAsync, so a key generated on save is already set on the
                // entity.
                return defaultVehicle.Id;
            }
        }
    }
}
