/*
 * Declares OTP in Core.Crypto, a class with no fields or methods.
 */
namespace Core.Crypto {

    public class OTP {
    }
}
