namespace track.application.Interfaces;

public interface ISportRepository
{
}
