/*
 * Produces a repeatable pseudo-random sequence. init sets the seed, multiplier, increment and
 * modulus, and then each rand call replaces the seed with the next term and returns it.
 */
using System;

namespace Core.Crypto {

    // linear congruential generator: next = (seed * multiplier + increment) mod modulus
    public class RandomDewdney {

        //-----------------------------------------------------------------------------------------
        private UInt64 m_seed = 0;

        //-----------------------------------------------------------------------------------------
        private UInt64 m_multiplier = 0;

        //-----------------------------------------------------------------------------------------
        private UInt64 m_increment = 0;

        //-----------------------------------------------------------------------------------------
        private UInt64 m_modulus = 1;

        //----------------------------------------------------------------------------------------------------
        public void init(Int32 _seed, UInt32 _multiplier, UInt32 _increment, Int32 _modulus) {
            m_seed = (UInt64)_seed;
            m_multiplier = _multiplier;
            m_increment = _increment;
            m_modulus = (UInt64)_modulus;
        }

        //----------------------------------------------------------------------------------------------------
        public Int32 rand() {
            // With seed 3, multiplier 5, increment 1 and modulus 7, the first call computes
            // 3*5+1=16 and 16%7=2, then keeps and returns 2; the next call gives 11%7=4. Before
            // init the modulus is 1, so every result is 0. A modulus of 0 throws
            // DivideByZeroException.
            m_seed = (m_seed * m_multiplier + m_increment) % m_modulus;
            return (Int32)m_seed;
        }
    }
}
