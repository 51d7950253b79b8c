/*
 * Merge effect. Play places two particle systems at their start points, and a coroutine then draws
 * both toward a third point each frame. On arrival it stops them, plays the final system and
 * destroys the whole object once that has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXLobbyAutoComposite : MonoBehaviour
{
        //FX 두개가 합팡되어서 합체FX가 나옴
        public ParticleSystem FX_A;
        public ParticleSystem FX_B;
        public ParticleSystem FX_Final;

        const float fxMoveSpeed = 10;

        public void Play(Vector2 a, Vector2 b, Vector2 final)
        {
                FX_A.gameObject.SetActive(false);
                FX_B.gameObject.SetActive(false);

                // Both systems are moved while inactive and switched on a frame later, so they
                // start from the new points.
                FX_A.transform.position = a;
                FX_B.transform.position = b;
                StartCoroutine(LaunchFinalFX(final));
        }

        IEnumerator LaunchFinalFX(Vector2 final)
        {
                yield return null;
                
                FX_A.gameObject.SetActive(true);
                FX_B.gameObject.SetActive(true);

                FX_A.Play();
                FX_B.Play();

                float dist = 10000f;
                // The loop ends when the two remaining distances add up to 0.5 or less; two
                // systems each 3 units away take about 14 frames at 60 fps. The 10000 start value
                // only forces the first pass.
                while (dist > 0.5f)
                {
                        var aPos = Vector2.Lerp(FX_A.transform.position, final, Time.deltaTime * fxMoveSpeed);
                        FX_A.transform.position = aPos;

                        var bPos = Vector2.Lerp(FX_B.transform.position, final, Time.deltaTime * fxMoveSpeed);
                        FX_B.transform.position = bPos;

                        dist = (final - aPos).magnitude + (final - bPos).magnitude;

                        yield return null;
                }

                FX_A.Stop();
                FX_B.Stop();
                FX_Final.Play();

                var emitTime = FX_Final.main.duration;
                var lifeTime = FX_Final.main.startLifetime.constantMax;
                float totalLifeTime = emitTime + lifeTime + 0.1f;
                
                Invoke("DestroySelf", totalLifeTime);
        }

        void DestroySelf()
        {
                Destroy(gameObject, 0.5f);
        }
}
