/*
 * Registers one builder per UI prefab name with EngineHost. Each builder assembles a fresh
 * hierarchy with Build: three overlay layers, several popups made through Build.Popup, and one
 * checklist popup shared by three names. Every builder creates the root, adds the script
 * component, fills the fields that script reads, and returns the root GameObject. Buttons name
 * their handler method as a string, so those names must match the scripts.
 */
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The prefabs the scripts load by path, each with only what the scripts look up, and blank art.</summary>
    public static class Prefabs
    {
        /// <summary>
        /// The lambdas are not run here; each is handed to EngineHost.RegisterPrefab under its
        /// name.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterPrefab("JALTARIO/IOSResumeBlockLayer", () =>
            {
                RectTransform root = Build.Overlay("IOSResumeBlockLayer", 100);
                // The stretched Mask image is set to opaque black. The centred 400 by 400 Image is
                // what IOSResumeBlockLayer receives as its image field.
                Image mask = Build.Stretch(Build.Image(root, "Mask"));
                mask.color = Color.black;
                Image image = Build.Image(root, "Image", 0, 0, 400, 400);
                // With takes the field name as a string, so renaming mask or image in
                // IOSResumeBlockLayer needs the same change here.
                root.Add<IOSResumeBlockLayer>().With("mask", mask).With("image", image);
                return root.gameObject;
            });
            EngineHost.RegisterPrefab("BlockLayer2", () =>
            {
                RectTransform root = Build.Overlay("BlockLayer2", 80);
                // The Block image has alpha 0, so it draws nothing. BlockLayer is added with no
                // fields filled.
                Build.Stretch(Build.Image(root, "Block")).color = new Color(0, 0, 0, 0);
                root.Add<BlockLayer>();
                return root.gameObject;
            });
            EngineHost.RegisterPrefab("Loading", () =>
            {
                RectTransform root = Build.Overlay("Loading", 90);
                Image mask = Build.Stretch(Build.Image(root, "Mask"));
                // Loading gets its mask through the public m_Mask field rather than through With.
                root.Add<Loading>().m_Mask = mask;
                return root.gameObject;
            });
            EngineHost.RegisterPrefab("IntroPopup", () =>
            {
                // Build.Popup returns the popup's script with a container, and all content goes
                // under that container.
                IntroPopup intro = Build.Popup<IntroPopup>("IntroPopup");
                Build.Image(intro.container, "Page", 0, 0, 600, 800);
                // The Text sits on a 500 by 600 node inside the 600 by 800 page, and both are
                // centred.
                intro.m_Text = Build.Ui(intro.container, "Text", 0, 0, 500, 600).Add<Text>();
                return intro.gameObject;
            });
            EngineHost.RegisterPrefab("IapPopUp", () =>
            {
                IapPopUp iap = Build.Popup<IapPopUp>("IapPopUp");
                // BtnBuy calls OnBuyClick and BtnClose calls Close, both on this same IapPopUp.
                Build.Button(iap.container, "BtnBuy", 0, -250, iap, "OnBuyClick");
                Build.Button(iap.container, "BtnClose", 260, 400, iap, "Close");
                return iap.gameObject;
            });
            EngineHost.RegisterPrefab("PresentPopup", () =>
            {
                PresentPopupController present = Build.Popup<PresentPopupController>("PresentPopup");
                Build.Image(present.container, "Present", 0, 50, 400, 400);
                Build.Button(present.container, "BtnOk", 0, -300, present, "Close");
                return present.gameObject;
            });
            EngineHost.RegisterPrefab("RateUsPopUpAuto", () =>
            {
                // Only this popup passes a size to Build.Popup, 600 by 500; its two buttons mirror
                // each other at x -120 and 120.
                RateUsPopUpAuto rate = Build.Popup<RateUsPopUpAuto>("RateUsPopUpAuto", 600, 500);
                Build.Button(rate.container, "BtnRate", -120, -150, rate, "OnRateClick");
                Build.Button(rate.container, "BtnLater", 120, -150, rate, "Close");
                return rate.gameObject;
            });
            // Three prefab names share one builder. The foreach variable is a fresh variable on
            // each pass in C#, so each lambda keeps its own name for the root.
            foreach (string name in new[] { "MakeupChecklistPopup", "BakeryCheckListPopup", "PartyDecCheckListPopup" })
            {
                EngineHost.RegisterPrefab(name, () =>
                {
                    CheckListPopup list = Build.Popup<CheckListPopup>(name);
                    // The array length matches the loop below: five steps, each with one check
                    // mark.
                    list.m_StepMarks = new Transform[5];
                    for (int i = 0; i < 5; i++)
                    {
                        // Steps go down the container 150 apart: i = 0 puts Step1 at y 300, and i
                        // = 4 puts Step5 at y -300.
                        RectTransform step = Build.Image(list.container, "Step" + (i + 1), 0, 300 - i * 150, 500, 120).transform as RectTransform;
                        // Each Check is a child of its step at x 200, so it moves with the step.
                        // Only the Check transforms go into m_StepMarks.
                        list.m_StepMarks[i] = Build.Image(step, "Check", 200, 0, 80, 80).transform;
                    }
                    Build.Button(list.container, "BtnClose", 260, 400, list, "Close");
                    return list.gameObject;
                });
            }
        }
    }
}
