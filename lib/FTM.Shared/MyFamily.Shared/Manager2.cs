namespace MyFamily.Shared
{
	/// <summary>A manager of one kind of row: TInterface is what Get gives, TObject the class behind it.</summary>
	public abstract class Manager2<TId, TInterface, TObject> where TObject : TInterface
	{
		public abstract TInterface Get(TId id);
	}
}
