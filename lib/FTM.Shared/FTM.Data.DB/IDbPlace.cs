namespace FTM.Data.DB
{
	/// <summary>A row of the Place table.</summary>
	public interface IDbPlace
	{
		int ID { get; }
		string Name { get; }
	}
}
