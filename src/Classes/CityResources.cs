/*
 * Holds a four-part resource amount (water, electricity, environment, safety) and gives it
 * arithmetic, comparison and equality that treat it as a value. Every operator builds a new
 * instance, so its operands are not mutated. The static unit properties likewise return a fresh
 * object on each access. Arithmetic works field by field, while the ordering operators require
 * their condition on all four fields, so two amounts can be neither greater, smaller nor equal to
 * each other. ToString turns the non-zero fields into tagged text that StringMethods.HandleIcons
 * then processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Classes
{
    [Serializable]
    public class CityResources
    {
        /// <summary>
        /// These are public mutable fields on a class, so a change made through one reference is
        /// seen by every holder of that reference. That is why the unit properties below hand out
        /// new objects.
        /// </summary>
        public int water, electricity, environment, safety;

        /// <summary>
        /// Each access allocates, so code such as Zero.water = 5 cannot change what later callers
        /// get.
        /// </summary>
        public static CityResources Zero => new(0, 0, 0, 0);
        public static CityResources One => new(1, 1, 1, 1);
        public static CityResources Water => new(1, 0, 0, 0);
        public static CityResources Electricity => new(0, 1, 0, 0);
        public static CityResources Environment => new(0, 0, 1, 0);
        public static CityResources Safety => new(0, 0, 0, 1);

        public static CityResources RandomOne()
        {
            // Range with int bounds excludes 4, giving 0 to 3 with equal odds. Index 2 maps to
            // Safety and index 3 to Environment, which is not the field order.
            return UnityEngine.Random.Range(0, 4) switch
            {
                0 => Water,
                1 => Electricity,
                2 => Safety,
                _ => Environment
            };
        }

        /// <summary>
        /// Sums the four fields; for example, (1,2,0,3) gives 6.
        /// </summary>
        public int Total => water + electricity + environment + safety;

        /// <summary>
        /// Every parameter defaults to 0, so new() yields an all-zero amount. The operators below
        /// rely on that and then set each field in an initializer.
        /// </summary>
        public CityResources(int water = 0, int electricity = 0, int environment = 0, int safety = 0)
        {
            this.water = water;
            this.electricity = electricity;
            this.environment = environment;
            this.safety = safety;
        }

        /// <summary>
        /// Copies the four ints, so later changes to either object do not affect the other.
        /// </summary>
        public CityResources(CityResources resources)
        {
            water = resources.water;
            electricity = resources.electricity;
            environment = resources.environment;
            safety = resources.safety;
        }

        /// <summary>
        /// Scales each field; for example, (1,0,2,0) * 3 gives (3,0,6,0). ResourceActions uses this
        /// to turn unit amounts into counts.
        /// </summary>
        public static CityResources operator *(CityResources res, int value) => new()
        {
            water = res.water * value,
            electricity = res.electricity * value,
            environment = res.environment * value,
            safety = res.safety * value
        };
        
        /// <summary>
        /// This is a field-wise product, not a dot product: (2,3,0,1) * (1,0,1,1) gives (2,0,0,1).
        /// Multiplying by 0 or 1 in each field therefore works as a mask.
        /// </summary>
        public static CityResources operator *(CityResources res, CityResources res2) => new()
        {
            water = res.water * res2.water,
            electricity = res.electricity * res2.electricity,
            environment = res.environment * res2.environment,
            safety = res.safety * res2.safety,
        };

        /// <summary>
        /// Adds the same number to all four fields, including fields that are zero: (1,0,0,0) + 1
        /// gives (2,1,1,1).
        /// </summary>
        public static CityResources operator +(CityResources res, int value) => new()
        {
            water = res.water + value,
            electricity = res.electricity + value,
            environment = res.environment + value,
            safety = res.safety + value
        };

        public static CityResources operator +(CityResources res, CityResources res2) => new()
        {
            water = res.water + res2.water,
            electricity = res.electricity + res2.electricity,
            environment = res.environment + res2.environment,
            safety = res.safety + res2.safety
        };

        public static CityResources operator -(CityResources res, int value) => new()
        {
            water = res.water - value,
            electricity = res.electricity - value,
            environment = res.environment - value,
            safety = res.safety - value
        };

        /// <summary>
        /// Subtracts field by field; results can go negative because nothing clamps them at zero.
        /// </summary>
        public static CityResources operator -(CityResources res, CityResources res2) => new()
        {
            water = res.water - res2.water,
            electricity = res.electricity - res2.electricity,
            environment = res.environment - res2.environment,
            safety = res.safety - res2.safety
        };

        /// <summary>
        /// True only when every field is strictly larger. (2,2,2,2) &gt; (1,1,1,2) is false because
        /// safety ties, and &gt; is not the negation of &lt;=.
        /// </summary>
        public static bool operator >(CityResources r1, CityResources r2)
        {
            if (r1.water <= r2.water) return false;
            if (r1.electricity <= r2.electricity) return false;
            if (r1.safety <= r2.safety) return false;
            if (r1.environment <= r2.environment) return false;
            return true;
        }

        public static bool operator <(CityResources r1, CityResources r2)
        {
            if (r1.water >= r2.water) return false;
            if (r1.electricity >= r2.electricity) return false;
            if (r1.safety >= r2.safety) return false;
            if (r1.environment >= r2.environment) return false;
            return true;
        }

        /// <summary>
        /// True when no field is smaller. (1,1,1,1) &gt;= (1,0,0,0) is true, while (1,0,0,0) &gt;=
        /// (0,1,0,0) and the reverse comparison are both false.
        /// </summary>
        public static bool operator >=(CityResources r1, CityResources r2)
        {
            if (r1.water < r2.water) return false;
            if (r1.electricity < r2.electricity) return false;
            if (r1.safety < r2.safety) return false;
            if (r1.environment < r2.environment) return false;
            return true;
        }

        public static bool operator <=(CityResources r1, CityResources r2)
        {
            if (r1.water > r2.water) return false;
            if (r1.electricity > r2.electricity) return false;
            if (r1.safety > r2.safety) return false;
            if (r1.environment > r2.environment) return false;
            return true;
        }

        /// <summary>
        /// Two null operands are equal; a null and a non-null one are not.
        /// </summary>
        public static bool operator ==(CityResources r1, CityResources r2)
        {
            if (r1 is null || r2 is null) return r1 is null && r2 is null;
            if (r1.water != r2.water) return false;
            if (r1.electricity != r2.electricity) return false;
            if (r1.safety != r2.safety) return false;
            if (r1.environment != r2.environment) return false;
            return  true;
        }

        /// <summary>
        /// The negation of ==: true when any field differs; (1,2,0,0) != (1,3,0,0) is true.
        /// </summary>
        public static bool operator !=(CityResources r1, CityResources r2)
        { 
            if (r1 is null || r2 is null) return !(r1 is null && r2 is null);
            if (r1.water != r2.water) return true;
                 if (r1.electricity != r2.electricity) return true;
                 if (r1.safety != r2.safety) return true;
                 if (r1.environment != r2.environment) return true;
                 return  false;      
        }

        /// <summary>
        /// Compares the fields without a null check; Equals(object) below screens out null before
        /// calling it.
        /// </summary>
        protected bool Equals(CityResources other) => water == other.water && electricity == other.electricity && environment == other.environment && safety == other.safety;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // CityResources holding the same numbers.
            return obj.GetType() == GetType() && Equals((CityResources) obj);
        }

        /// <summary>
        /// Hashes the same four fields that == and Equals compare, so equal amounts produce equal
        /// hashes.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(water, electricity, environment, safety);
        
        /// <summary>
        /// Builds a new four-element list on every call and returns its smallest value; for
        /// example, (3,0,5,1) gives 0.
        /// </summary>
        public int Min() => GetAsList().Min();

        public int Max() => GetAsList().Max();

        public List<int> GetAsList() => new List<int>
            { water, electricity, environment, safety };

        public override string ToString()
        {
            // Zero fields are skipped entirely. For example, (2,0,0,1) produces "#Water2 #Safety1"
            // before icon handling, and each tag after water starts with a space.
            var text = "";
            if (water != 0) text += "#Water" + water;
            if (electricity != 0) text += " #Electricity" + electricity;
            if (environment != 0) text += " #Environment" + environment;
            if (safety != 0) text += " #Safety" + safety;
            return StringMethods.HandleIcons(text);
        }
    }
}
