namespace Baking
{
    public class BakingParameters
    {
        #region Properties

        /// <summary>
        /// Gets or sets the preferred celsius temperature.
        /// </summary>
        public float PreferredCelsiusTemperature { get; set; }
        /// <summary>
        /// Gets or sets the preferred seconds time.
        /// </summary>
        public float PreferredSecondsTime { get; set; }

        /// <summary>
        /// Gets or sets the temperature vulnerability.
        /// </summary>
        /// <value>
        /// The temperature vulnerability between 0 and 100.
        /// </value>
        public float TemperatureVulnerability { get; set; }

        /// <summary>
        /// Bake points are seconds times degrees, so 600 s at 180 °C gives 108000.
        /// </summary>
        public float OptimalBakePoints => PreferredSecondsTime * PreferredCelsiusTemperature;
        /// <summary>
        /// With a margin of 0.1 the accepted range is 97200 to 118800; the margin is read from
        /// configuration on every access.
        /// </summary>
        public float MinimumBakePoints => OptimalBakePoints * (1 - Game.Configurations.Baking.Common.BakePointsMargin);
        public float MaximumBakePoints => OptimalBakePoints * (1 + Game.Configurations.Baking.Common.BakePointsMargin);

        #endregion

        #region Methods

        /// <summary>
        /// Equals comparison (this don't match with ==, use SameAs instead).
        /// </summary>
        public bool SameAs(BakingParameters bakingParameters)
        {
            // Exact float comparison, so values that differ only by rounding are treated as
            // different.
            return (PreferredCelsiusTemperature == bakingParameters.PreferredCelsiusTemperature)
                && (PreferredSecondsTime == bakingParameters.PreferredSecondsTime)
                && (TemperatureVulnerability == bakingParameters.TemperatureVulnerability);
        }

        #endregion
    }
}
