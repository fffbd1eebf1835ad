// ReSharper disable InconsistentNaming
namespace FTM.UI.Common
{
    /// <summary>
    /// Wraps a non-null reference so that equality, hashing and text all defer to the wrapped
    /// object.
    /// </summary>
    public class ObjectHolder<T> where T : class
    {
        public T Object { get; }

        public ObjectHolder(T o)
        {
            // A null argument throws here, which lets Equals, GetHashCode and ToString call Object
            // without null checks.
            Object = o ?? throw new System.ArgumentNullException();
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectHolder<T> objectHolder && Object.Equals(objectHolder.Object);
        }

        public override int GetHashCode()
        {
            return Object.GetHashCode();
        }

        public override string ToString()
        {
            return Object.ToString();
        }
    }
}
