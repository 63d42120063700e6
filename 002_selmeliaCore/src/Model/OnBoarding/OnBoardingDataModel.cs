namespace selmelia.Core.Model.OnBoarding
{
    /// <summary>
    /// On boarding data model.
    /// </summary>
    public class OnBoardingDataModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:selmelia.Core.Model.OnBoarding.OnBoardingDataModel"/> class.
        /// </summary>
        public OnBoardingDataModel(string text)
        {
            // The text is stored as given, and null is allowed.
            Text = text;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }
    }
}
