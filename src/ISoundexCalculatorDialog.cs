namespace FTM.UI.Common {
  /// <summary>The Soundex calculator view as its presenter holds it.</summary>
  public interface ISoundexCalculatorDialog {
  }
}
