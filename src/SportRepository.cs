/*
 * Holds a GenericRepository for sport data and exposes no members beyond the constructor.
 */
using track.application.Interfaces;

namespace track.infrastructure.data.Repositories;

public class SportRepository : ISportRepository
{
    private readonly GenericRepository _repository;

    public SportRepository(GenericRepository repository)
    {
        _repository = repository;
    }
}
