using System;

namespace FTM.UI.Common
{
  /// <summary>
  /// Holds a non-null object and forwards equality, hash code and text to it
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class ObjectHolder<T> where T : class
  {
    #region Public properties

    /// <summary>
    /// The held object
    /// </summary>
    public T Object { get; }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="o">the object to hold, must not be null</param>
    public ObjectHolder(T o)
    {
      // A null object is rejected here, so Equals, GetHashCode and ToString can use the held
      // object without null checks.
      Object = o ?? throw new ArgumentNullException();
    }

    #endregion

    #region Override methods

    /// <summary>
    /// Two holders are equal when their held objects are equal
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      var other = obj as ObjectHolder<T>;
      // Null or a holder of another type compares unequal; otherwise the held objects' own Equals
      // decides.
      return other != null && Object.Equals(other.Object);
    }

    /// <summary>
    /// Hash code of the held object
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Agrees with Equals, so holders of equal objects give equal hash codes.
      return Object.GetHashCode();
    }

    /// <summary>
    /// Text of the held object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return Object.ToString();
    }

    #endregion
  }
}
