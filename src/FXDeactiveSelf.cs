/*
 * Reusable particle effect that switches itself off instead of being destroyed. Emit or Play
 * activates it and, for non-looping systems, schedules DeactiveSelf after the duration plus the
 * upper start lifetime. Stop schedules the same for any system. DeactiveSelf raises OnFinishFX and
 * then turns the object off.
 */
using UnityEngine;

public class FXDeactiveSelf : MonoBehaviour
{
        ParticleSystem fx;

        Broadcaster.MIC onFinishFXMIC = new Broadcaster.MIC();
        public Broadcaster OnFinishFX
        {
                get { return onFinishFXMIC.Broadcaster; }
        }

        float totalLifeTime;

        void Awake()
        {
                fx = gameObject.GetComponent<ParticleSystem>();
                gameObject.SetActive(false);
        }

        public float Emit(int count)
        {
                gameObject.SetActive(true);

                // Cancels a deactivation left pending by an earlier call, so a replay restarts the
                // timer.
                CancelInvoke();
                fx.Emit(count);

                if (fx.main.loop == false)
                {
                        var duration = fx.main.duration;
                        var lifeTime = fx.main.startLifetime.constantMax;
                        totalLifeTime = duration + lifeTime;
                        // Example: duration 1 and start lifetime 2 return 3 and switch off at 3.5
                        // s. A looping system returns the last computed value, or 0 if there is
                        // none.
                        Invoke("DeactiveSelf", totalLifeTime + 0.5f);
                }

                return totalLifeTime;
        }

        public float Play()
        {
                gameObject.SetActive(true);

                CancelInvoke();
                fx.Play();

                if (fx.main.loop == false)
                {
                        var duration = fx.main.duration;
                        var lifeTime = fx.main.startLifetime.constantMax;
                        totalLifeTime = duration + lifeTime;
                        Invoke("DeactiveSelf", totalLifeTime + 0.5f);
                }

                return totalLifeTime;
        }

        public void Stop()
        {
                CancelInvoke();
                fx.Stop();
                var duration = fx.main.duration;
                var lifeTime = fx.main.startLifetime.constantMax;
                totalLifeTime = duration + lifeTime;
                Invoke("DeactiveSelf", totalLifeTime + 0.5f);
        }

        void DeactiveSelf()
        {
                onFinishFXMIC.Say();
                gameObject.SetActive(false);
        }
}
