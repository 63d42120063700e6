/*
 * Provides the stored vehicle makes and seeds them from the embedded makes.json resource. The
 * import runs inside one DbContext scope and returns early when any Make row already exists.
 * Otherwise it maps each deserialized API make, together with its models, onto data entities and
 * adds them through the repository.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Data;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Logging;
using Newtonsoft.Json;
using Make = selmelia.Data.Entities.Make;
using Model = selmelia.Data.Entities.Model;

namespace selmelia.Core.Services
{
	public class MakesService : IMakesService
	{
		
		private readonly IMvxLog _log;
		
		private readonly IDbContextScopeFactory _scopeFactory;
		
		private readonly IMakeRepository _makeRepository;
		
		
		public MakesService(IMvxLogProvider logProvider, IDbContextScopeFactory scopeFactory, IMakeRepository makeRepository)
		{
			_log = logProvider.GetLogFor<MakesService>();
			_scopeFactory = scopeFactory;
			_makeRepository = makeRepository;
		}
		
		
		public async Task<IList<Make>> ListMakes()
		{
			// The read-only scope supplies the ambient context the repository reads from while the
			// list is built.
			using (_scopeFactory.CreateReadOnly())
			{ 
				return await _makeRepository.ListAsync();
			}
		}
		
		
		public async Task ImportMakesFromJsonFile()
		{
			_log.Trace("Start import of makes from json");
			
			using (var scope = _scopeFactory.Create())
			{
				// Any existing make counts as already imported, so the file is read only into an
				// empty table.
				var hasMakes = scope.DbContexts.Get<SelmeliaDbContext>().Makes.Any();
				if (hasMakes)
				{
					_log.Trace("No need to import makes from json");
					return;
				}
			
				var stream = GetType()
					.Assembly
					.GetManifestResourceStream("selmelia.Core.Resources.makes.json");
			
				using (var sr = new StreamReader(stream))
				using (JsonReader reader = new JsonTextReader(sr))
				{
					var makes = new JsonSerializer().Deserialize<List<API.Models.Make>>(reader);

					foreach (var make in makes)
					{
						// Only names are carried over, both for each model and for the make below.
						var models = make.Models.Select(m => new selmelia.Data.Entities.Model { Name = m.Name }).ToList();
						await _makeRepository.AddAsync(new Make {Name = make.Name, Models = models});
					}
				
					_log.Trace("Imported makes from json");
				}
			}
		}
	}
}
