namespace FTM.UI.Common.CompanionGuide
{
    /// <summary>
    /// Enumerated list for possible actions that should be taken on behalf of user
    /// per his interactions with <see cref="ICompanionGuideService.IntroduceUserToCompanionGuide" />.
    /// </summary>
    public enum CompanionGuideActions
    {
        /// <summary>
        /// No action required. User just read data displayed without performing any that should be reflected in the app. 
        /// </summary>
        None,

        /// <summary>
        /// Take on behalf of user actions that will cause Companion Guide to open up on his screen with data provided.
        /// </summary>
        OpenOnScreen,

        /// <summary>
        /// Taker on behalf of user actions that will cause him to be "transferred" to the account store.
        /// </summary>
        GoToStore
    }
}
