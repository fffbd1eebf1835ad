namespace FTM.UI.Common
{
  /// <summary>The merge duplicate facts view as its presenter holds it.</summary>
  public interface IMergeDuplicateFacts
  {
  }
}
