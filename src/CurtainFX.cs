/*
 * Fades a full-screen UI Image between TargetColor and transparent. The Image starts opaque,
 * StageClosing fades it in, and StageOpening or BossStageOpening fade it out and then deactivate
 * the object. Each frame closes a fraction of the remaining gap, and the color snaps to its end
 * value once alpha passes a threshold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurtainFX : MonoBehaviour
{
        private Image curtain;

        public Color TargetColor = new Color(0,0,0,1f);
        private Color oriColor = new Color(0, 0, 0, 0);

        const float speed = 11f;

        void Awake()
        {
                curtain = GetComponent<Image>();
                curtain.color = TargetColor;
        }

        public IEnumerator StageClosing()
        {
                gameObject.SetActive(true);
                while (curtain.color.a < 0.99f)
                {
                        // With t = deltaTime * 11, about 0.18 at 60 fps, alpha rising from 0
                        // passes 0.99 in roughly 23 frames; on very long frames t is clamped at 1.
                        curtain.color = Color.Lerp(curtain.color, TargetColor, Time.deltaTime * speed);
                        yield return null;
                }

                curtain.color = TargetColor;
        }

        public IEnumerator StageOpening()
        {
                yield return null;
                while (curtain.color.a > 0.005f)
                {
                        curtain.color = Color.Lerp(curtain.color, oriColor, Time.deltaTime * speed);
                        yield return null;
                }

                curtain.color = oriColor;
                gameObject.SetActive(false);
        }

        public IEnumerator BossStageOpening()
        {
                gameObject.SetActive(true);

                while (curtain.color.a > 0.01f)
                {
                        curtain.color = Color.Lerp(curtain.color, oriColor, Time.deltaTime * speed);
                        yield return null;
                }

                curtain.color = oriColor;
                gameObject.SetActive(false);
        }

        void OnDestroy()
        {
        }
}
