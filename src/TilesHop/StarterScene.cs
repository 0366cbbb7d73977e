/*
 * On Awake, registers each listed ScriptableObject in Common.InstanceBox and reads localization
 * data named Localization. It then selects Russian for a Russian system language and English
 * otherwise. GameSettings is read back from the box, so it has to be registered by then, for
 * example through InitObjects. Destroying this object clears the whole box.
 */
using UnityEngine;
using Assets.SimpleLocalization;
using System.Collections.Generic;

namespace TilesHop
{
    public class StarterScene : MonoBehaviour
    {
        public List<ScriptableObject> InitObjects;
        private void Awake()
        {
            foreach(var obj in InitObjects)
            {
                Common.InstanceBox.Add(obj);
            }

            LocalizationManager.Read("Localization");

            switch(Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                {
                    LocalizationManager.Language = "Russian";
                    break;
                }
                default:
                {
                    LocalizationManager.Language = "English";
                    break;
                }
            }

            // When IsForceEnglish is set, English replaces the choice made above.
            if (Common.InstanceBox.Get<GameSettings>().IsForceEnglish)
            {
                LocalizationManager.Language = "English";
            }
        }

        private void OnDestroy()
        {
            Common.InstanceBox.Clear();
        }
    }
}
