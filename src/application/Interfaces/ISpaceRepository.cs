namespace track.application.Interfaces;

public interface ISpaceRepository
{
}
