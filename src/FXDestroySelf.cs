/*
 * One-shot particle effect that plays and then removes itself. After the duration plus the upper
 * start lifetime plus 0.1 s it raises OnFinishFX and destroys the object 0.5 s later; for example,
 * 1 + 2 + 0.1 = 3.1 s.
 */
using UnityEngine;

public class FXDestroySelf : MonoBehaviour {

        Broadcaster.MIC onFinishFXMIC = new Broadcaster.MIC();
        public Broadcaster OnFinishFX
        {
                get{ return onFinishFXMIC.Broadcaster; }
        }

        private bool isCallSay = false;

        public float Play()
        {
                gameObject.SetActive(true);
                var fx = gameObject.GetComponent<ParticleSystem>();
                fx.Play();

                var emitTime = fx.main.duration;
                var lifeTime = fx.main.startLifetime.constantMax;
                float totalLifeTime = emitTime + lifeTime + 0.1f;

                Invoke("DestroySelf", totalLifeTime);

                return totalLifeTime;
        }
        void DestroySelf()
        {
                if(!isCallSay)
                {
                        onFinishFXMIC.Say();
                        isCallSay = true;
                }
                Destroy(gameObject, 0.5f);
        }

        void OnDestroy()
        {
                // Raises OnFinishFX here if destruction came first, so listeners get it exactly
                // once either way.
                if (!isCallSay)
                {
                        onFinishFXMIC.Say();
                }
        }
}
