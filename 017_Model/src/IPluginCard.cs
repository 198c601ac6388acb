/*
 * A card plugin takes named parameter values and reports which AdvancedCardType it is.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public interface IPluginCard
    {
        void SetParam(Dictionary<String, Object> values);
        AdvancedCardType CardType { get; }
    }
}
