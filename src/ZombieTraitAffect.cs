/*
 * Trait effect that announces its GameObject through AddWaitQueue when played and through
 * DelWaitQueue when finished or disabled. Plain Play destroys the effect after one particle
 * duration; Play with a coroutine runs that coroutine first, then stops the particles and destroys
 * the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ZombieTraitAffect : MonoBehaviour
{
        private ParticleSystem fx;

        //특성 이펙트 재생
        public void Play()
        {
                playCommon();
                Invoke("DestroySelf", fx.main.duration);
        }

        //특성별로 고유한 이펙트 표현이 필요할 때
        public void Play(IEnumerator affectEvent)
        {
                playCommon();

                // SetActive(true) does not make the object active in the hierarchy when a parent
                // is inactive, and a coroutine cannot start on an inactive object.
                if (gameObject.activeInHierarchy)
                {
                        this.Affect = affectEvent;
                        StartCoroutine(affectCoroutine());
                }
                else// 부하로 인해서 비활성화 되었다면 그냥 자체적인 Destory만 실행
                {
                        DestroySelf();
                }
        }

        private void playCommon()
        {
                CommonResources.AddWaitQueue(gameObject);

                gameObject.SetActive(true);
                fx = gameObject.GetComponent<ParticleSystem>();
                fx.Play();
        }

        public IEnumerator Affect { get; set; }
        private IEnumerator affectCoroutine()
        {
                // Yielding an IEnumerator runs it as a nested coroutine and resumes here when it
                // finishes.
                yield return Affect;

                fx.Stop();
                DestroySelf();

                yield break;
        }

        public void DestroySelf()
        {
                CommonResources.DelWaitQueue(gameObject);
                Destroy(gameObject, 1f);
        }

        private void OnDisable()
        {
                if (Affect != null)
                {
                        StopAllCoroutines();
                }

                // Destroy also disables the component, so a normal finish raises DelWaitQueue
                // twice for the same object.
                CommonResources.DelWaitQueue(gameObject);
        }
}
