/*
 * Serializable record pairing a name and a skin with a harvester. IsPlayer and Score read the
 * machine live, so both throw when Machine is null.
 */
using Harvesters;
using Skins;

namespace Data.Players
{
        [System.Serializable]
        public class PlayerData
        {
                public string Name;

                public HarvesterMachine Machine;
                public SkinData Skin;

                public bool IsPlayer => Machine.IsPlayer;
                public double Score => Machine.HarvestedAmount;
        }
}
