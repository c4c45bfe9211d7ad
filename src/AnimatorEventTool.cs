/*
 * Offers single-argument public methods that play sounds and music, start Animator or Spine
 * animations on named children, open dialogs and report an animation's end. Methods that need
 * several values take one string split on '|'. When the part count, child or component is wrong,
 * Debug.Break pauses the editor and the method then carries on with the bad value, so it throws.
 */
using UnityEngine;
using System;
using Spine.Unity;

namespace JALTARIO
{
    public class AnimatorEventTool : MonoBehaviour
    {

        public Action OnAnimationOver;
        void Start()
        {
        }

        void Update()
        {

        }


        public void PlaySound(string soundFile)
        {
            AudioManager.Instance.PlaySoundEffect(soundFile, 1f, 0, true);
        }

        public void PlayMusic(string soundFile)
        {
            AudioManager.Instance.PlayMusic(soundFile, 1f, true, false, true);
        }

        public void StopSound(string soundFile)
        {
            AudioManager.Instance.StopMusicByPath(soundFile);
        }

        /// <summary>
        /// param is "childPath|stateName"; transform.Find accepts a child name or a '/'-separated
        /// path below this object.
        /// </summary>
        public void PlayAnimatorAnimation(string param)
        {
            string[] args = param.Split('|');
            if (args.Length != 2)
            {
                Debug.Break();
            }

            Transform child = transform.Find(args[0]);
            if (child == null)
            {
                Debug.Break();
            }

            Animator anim = child.GetComponent<Animator>();
            if (anim == null)
            {
                Debug.Break();
            }

            anim.Play(args[1]);
        }

        /// <summary>
        /// param is "childPath|animationName|loop"; for example "Hero|run|1" loops run on the child
        /// Hero, and any loop value other than "1" turns looping off.
        /// </summary>
        public void PlaySkeletonAnimation(string param)
        {
            string[] args = param.Split('|');
            if (args.Length != 3)
            {
                Debug.Break();
            }

            Transform child = transform.Find(args[0]);
            if (child == null)
            {
                Debug.Break();
            }

            SkeletonAnimation anim = child.GetComponent<SkeletonAnimation>();
            if (anim == null)
            {
                Debug.Break();
            }

            anim.loop = args[2].Equals("1");
            anim.AnimationName = args[1];
        }

        /// <summary>
        /// param is "dialogId|mode": "12|1" calls ChangeText(12) and "12|0" calls ShowDialog(12),
        /// after the dialog manager is activated if needed; a non-numeric id makes int.Parse throw.
        /// </summary>
        public void ShowDialog(string param)
        {
            string[] args = param.Split('|');
            if (args.Length != 2)
            {
                Debug.Break();
            }

            if (!DialogManager.Instance.GetActive())
            {
                DialogManager.Instance.SetActive(true);
            }

            if (args[1].Equals("1"))
            {
                DialogManager.Instance.ChangeText(int.Parse(args[0]));
            }
            else
            {
                DialogManager.Instance.ShowDialog(int.Parse(args[0]));
            }
        }

        public void PlayBgMusic(string soundPath)
        {
            AudioManager.Instance.PlayBgMusic(soundPath, true, true);
        }


        public void SetAnimSpeed(float speed)
        {
            transform.GetComponent<Animator>().speed = speed;
        }

        public void AnimationOver()
        {
            if (OnAnimationOver != null)
            {
                OnAnimationOver();
            }
        }

    }
}
