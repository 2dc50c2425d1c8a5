/*
 * Bit flags for the requirements a dish is checked against, one bit each from 1 up to 4096, so any
 * set of met or missed requirements fits in one value.
 */
using System;

namespace Sushi.DishEvaluation {
    [Flags]
    public enum RequirementType {
        ProperCut = (1 << 0),
        FlourBeforeTempura = (1 << 1),
        TempuraTemperature = (1 << 2),
        TempuraConsistency = (1 << 3),
        RiceRinsed = (1 << 4),
        RiceSeasoned = (1 << 5),
        NigiriRiceCorrectShape = (1 << 6),
        NigiriProductPlacedCorrectly = (1 << 7),
        NigiriWasabiOn = (1 << 8),
        MakiRiceSpreadEnough = (1 << 9),
        CorrectThermals = (1 << 10),
        CorrectMass = (1 << 11),
        ExcessOilDrained = (1 << 12),
    }
}
