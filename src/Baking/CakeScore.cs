namespace Baking
{
    /// <summary>
    /// Links one cake to the client it was handed to, together with the number of hashtags met at
    /// checkout.
    /// </summary>
    public class CakeScore
    {
        /// <summary>
        /// The instance of the cake asset.
        /// </summary>
        public Cake cake;

        /// <summary>
        /// The instance of the client asset.
        /// </summary>
        public BakingClient client;

        /// <summary>
        /// The number of hashtags that are flagged as MetOnCheckout and are present on the cake on checkout.
        /// </summary>
        public int HashtagsMet { get; private set; }

        /// <summary>
        /// Id of game object of cake.
        /// </summary>
        public int CorrespondingCakeInstanceID
        {
            // Throws if cake was never set, for example after the parameterless constructor.
            get
            {
                return cake.GetInstanceID();
            }
        }

        /// <summary>
        /// Id of game object of client.
        /// </summary>
        public int ClientID
        {
            get
            {
                return client.ID;
            }
        }

        public CakeScore()
        {
        }

        public CakeScore(Cake cakeInstance, BakingClient clientInstance, int metHashtags)
        {
            cake = cakeInstance;
            client = clientInstance;
            HashtagsMet = metHashtags;
        }
    }
}
