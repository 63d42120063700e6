/*
 * Reads and adds makes through the context that the base repository finds from the ambient scope.
 * Listing loads each make with its models eagerly. Adding only tracks the make, so it gets no row
 * until that context is saved.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Data.Services.Bases;

namespace selmelia.Data.Services
{
    public class MakeRepository : SelmeliaRepository, IMakeRepository
    {
        public MakeRepository(IAmbientDbContextLocator contextLocator) : base(contextLocator)
        {
        }

        public async Task<IList<Make>> ListAsync()
        {
            return await DbContext.Makes
                .Include(m => m.Models)
                .ToListAsync();
        }

        public async Task AddAsync(Make make)
        {
            await DbContext.Makes.AddAsync(make);
        }
    }
}
