using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using System.Resources;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    // For flat settings structure in caller
    internal class ArcitecSettings : DRAVEVIO.Robotics.AW.PowerSources.Settings
    {
        public ArcitecSettings(DRAVEVIO.Robotics.AW.PowerSources.Settings settings)
        {
            settings.SyncToProxy(this);
        }

        protected override List<Setting> GetDefaultSettings()
        {
            List<Setting> defaults = base.GetDefaultSettings();
            // ResourceID creepstart

            ArcitecResourceHelper rsrcLocaleHelp = new ArcitecResourceHelper();

            string slResId, slTxtValue;

            // Get the texts from the strings file
            ResourceManager textRm = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager(
                                        "DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Resources.strings",
                                        TafAssembly.Load("AtecTexts.dll"));

            if (rsrcLocaleHelp.GetParamResourceId(((int)ArcitecDataComponents.AttributeId.CreepStart).ToString(), out slResId) == true)
            {
                // we got resid
                slTxtValue = textRm.GetString(slResId);
            }
            else
            {
                // default to English text from manifest
                slTxtValue = "Creepstart";
            }

            defaults.Add(new Setting("Creepstart", slTxtValue, true, SettingsKind.Info, true));        // From Digital input data

            // ResourceID Hotstart
            slTxtValue = string.Empty;

            if (rsrcLocaleHelp.GetParamResourceId(((int)ArcitecDataComponents.AttributeId.HotStart).ToString(), out slResId) == true)
            {
                // we got resid
                slTxtValue = textRm.GetString(slResId);
            }
            else
            {
                // default to English text from manifest
                slTxtValue = "Hotstart";
            }

            defaults.Add(new Setting("Hotstart", slTxtValue, true, SettingsKind.Info, true)); // From Digital input data

            defaults.Add(new Setting("TuningInAutoEnabled", "TuningInAutoEnabled", false, SettingsKind.Boolean, false));   // RWDef process data


            return defaults;
        }
    }
}
