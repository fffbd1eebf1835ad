namespace FTM.UI.Common
{
    /// <summary>Why a name that parsed is still improbable (the name box shows its icon for it).</summary>
    public enum ImprobableName
    {
        /// <summary>A family name was typed without the slashes that mark it.</summary>
        SlashedSurnameOmitted
    }
}
