// Stand-in for the in-house cross promotion, which does not run here.
using UnityEngine;

namespace Evvezo.CrossPromotion
{
    public class InHouseCrossPromotionHelper : SingletonCpro<InHouseCrossPromotionHelper>
    {
        public void Initialize()
        {
            Debug.Log("Cross promotion initialized");
        }
    }
}
