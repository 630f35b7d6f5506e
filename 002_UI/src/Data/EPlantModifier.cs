namespace Data
{
        /// <summary>
        /// How a PlantModifier changes each plant of a generated tile.
        /// </summary>
        public enum EPlantModifier
        {
                RotateY,
                Scale
        }
}
