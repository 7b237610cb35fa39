/*
 * Maps volume percentages to decibel values and converts between percentages and a 0 to 1 decimal
 * scale. GenerateSequence fills a shared percent-to-decibel table in steps set by
 * decibelsProportion, and PercentageToDecibels reads from it. The two decimal conversions do not
 * use that table.
 */
using System.Collections.Generic;

namespace AudioGame.Audio
{
    using System;
    using static FMODUnity.RuntimeManager;

    public class DecibelsConverter
    {
        protected bool generateSequenceOnCreate = false;

        protected Dictionary<float, float> sequence = new Dictionary<float, float>();
        public Dictionary<float, float> Sequence => sequence;

        /// <summary>
        /// Each 5 percent step down lowers the level by 4 decibels in the generated sequence.
        /// </summary>
        protected (float range, float decibels) decibelsProportion = (5, -4f);

        public DecibelsConverter()
        {
            if (generateSequenceOnCreate)
            {
                GenerateSequence();
            }
        }

        [ObsoleteAttribute("Avoid use this, because some audio middlewares use scale volumes between 0.0 and 1.0. Prefer use PercentageToDecimal()")]
        public virtual Dictionary<float, float> GenerateSequence()
        {
            var currentDecibels = 0f;
            var currentValue = 100f;
            // Starting at 100 percent and 0 dB, the loop records 100→0, 95→-4, 90→-8 and so on
            // down to 0→-80, which makes 21 entries.
            while (currentValue >= 0)
            {
                if (currentValue < 100)
                {
                    currentDecibels += decibelsProportion.decibels;
                }
                else if(currentValue == 0)
                {
                    currentDecibels = 80;
                }

                // Add throws on a key that is already present, so calling this twice on one
                // instance throws.
                sequence.Add(currentValue, currentDecibels);
                currentValue -= decibelsProportion.range;
            }

            return sequence;
        }

        public virtual float? PercentageToDecibels(float value)
        {
            // Keys must match exactly: 95 gives -4, while 97, or any value before the sequence
            // exists, gives null.
            if (!sequence.TryGetValue(value, out var decibelsValue))
            {
                return default;
            }

            return decibelsValue;
        }

        public virtual decimal PercentageToDecimal(float value)
        {
            // For example, 75 becomes 0.75, rounded to two places.
            return (decimal)Math.Round(value / 100f, 2);
        }

        public virtual decimal DecimalToPercentage(float value)
        {
            return Math.Round(new decimal(value * 100f), 1);
        }
    }
}
