namespace data
{
    /// <summary>
    /// What the gift-claim dialog shows of a pet: its sell price.
    /// </summary>
    public class OptimalData
    {
        public int sellPriceCoins;
    }
}
