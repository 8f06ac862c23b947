/*
 * Checks that Helper.Encrypt gives a different ciphertext on each call, yet both decrypt only
 * under their own key, and that RandomDewdney follows its recurrence in full precision.
 */
using System;
using System.Security.Cryptography;

using Core.Crypto;

using Xunit;

public class CryptoTests {

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void encrypt_uses_a_fresh_iv_and_only_its_own_key_decrypts() {
        byte[] plain = Helper.SerializeToByteArray(new UserBaseData());
        byte[] once = Helper.Encrypt(plain, "key1");
        byte[] twice = Helper.Encrypt(plain, "key1");

        Assert.NotEqual(once, twice);
        Assert.Equal(plain, Helper.Decrypt(once, "key1"));
        Assert.Equal(plain, Helper.Decrypt(twice, "key1"));

        byte[] wrong = null;
        try {
            wrong = Helper.Decrypt(once, "key2");
        } catch(CryptographicException) {
        }
        Assert.NotEqual(plain, wrong);
    }

    //----------------------------------------------------------------------------------------------------
    [Fact]
    public void random_dewdney_is_a_linear_congruential_generator_without_overflow() {
        RandomDewdney rand = new RandomDewdney();
        rand.init(65534, 32766, 65534, 1000000);

        Int64 seed = 65534;
        for(Int32 i = 0; i < 3; i++) {
            // From seed 65534, the first step is (65534 * 32766 + 65534) % 1000000 = 2147352578 %
            // 1000000 = 352578. The next product, 352578 * 32766, is past the Int32 range, so
            // rand() has to compute it without overflow.
            seed = (seed * 32766 + 65534) % 1000000;
            Assert.Equal(seed, rand.rand());
        }
    }
}
