/*
 * Maps each vibration kind to a Taptic call, and does nothing when vibration is turned off in
 * GameData. Kinds without a case also do nothing.
 */
using Telnedex.UI.Safety;
using UnityEngine;
using RSG;

public static class VibroWrapper
{
    public static void Vibrate(VibroTypes type)
    {
        if (!GameData.IsVibroOn)
        {
            return;
        }
        
        switch (type)
        {
	        case VibroTypes.Selection:	        
	            Taptic.Selection();
	            break;
            case VibroTypes.Success:	        
                Taptic.Success();
                break;
            case VibroTypes.Warning:	        
                Taptic.Warning();
                break;
            // Failure plays the same Taptic.Warning pattern as Warning.
            case VibroTypes.Failure:	        
                Taptic.Warning();
                break;
            case VibroTypes.LightImpact:	        
                Taptic.Light();
                break;
            case VibroTypes.MediumImpact:	        
                Taptic.Medium();
                break;
            case VibroTypes.HeavyImpact:	        
                Taptic.Heavy();
                break;
        }
    }
}
