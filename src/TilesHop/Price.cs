/*
 * A cost: which kind of payment it takes (score, orbs or ads) and its amount.
 */
namespace TilesHop
{
    [System.Serializable]
    public class Price
    {
        public Type PriceType;
        public int Value;

        public enum Type
        {
            SCORE = 0,
            ORBS = 1,
            ADS = 2,
        }
    }
}
