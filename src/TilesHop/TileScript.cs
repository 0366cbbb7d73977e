/*
 * Tile behaviour used by the spawner: a short dip on tap, a perfect-hit effect object shown on
 * request, and a delayed move tween. Disabling the tile hides the effect and kills the stored move
 * tween.
 */
using DG.Tweening;
using UnityEngine;

namespace TilesHop
{
    public class TileScript : MonoBehaviour
    {
        public GameObject FX_OnPerfectHit;
        private Tweener moveTweener;

        public void OnTap()
        {
            // Negative jump power makes the tile dip 0.5 and return in 0.25 seconds.
            transform.DOJump(transform.position, -0.5f, 1, 0.25f);
        }

        public void OnPerfect()
        {
            if (FX_OnPerfectHit == null)
                return;

            FX_OnPerfectHit.gameObject.SetActive(true);
        }

        public void Move(Vector3 endPoint, float duration, float delay)
        {
            moveTweener = transform.DOMove(endPoint, duration).SetDelay(delay);
        }

        private void OnDisable()
        {
            if (FX_OnPerfectHit != null)
                FX_OnPerfectHit.gameObject.SetActive(false);

            if (moveTweener != null)
            {
                moveTweener.Kill();
                moveTweener = null;
            }
        }
    }
}
