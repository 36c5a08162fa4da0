/*
 * Checks a license made of an owner string and a Base64 signature against the RSA public key in
 * this assembly's strong name, and reports the result. SetLicenseKey hands both strings to the
 * single shared validator, whose Activate stores them and runs Verify. Verify rejects empty or
 * revoked input and checks the signature with SHA-1. Only after the signature passes does it set
 * VerifiedLength to the payload length plus the signature length. IsValid, EnsureValid and
 * GetLicense compare the current data length against that recorded total, so they report or reject
 * the license without repeating the cryptographic check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NReco.PivotData
{
    /// <summary>
    /// Extension license management. 
    /// </summary>
    public static class License
    {
        /// <summary>
        /// Sets the license key.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="key">The key.</param>
        public static void SetLicenseKey(string owner, string key)
        {
            // Verify errors propagate to the caller as exceptions; the owner and key stay stored
            // even when verification fails.
            Validator.Activate(owner, key);
        }

        /// <summary>
        /// Gets the license.
        /// </summary>
        /// <returns></returns>
        public static LicenseInfo GetLicense()
        {
            // Returns null while nothing has been verified; if stored data no longer matches the
            // verified length, IsValid throws instead.
            if (!Validator.IsValid()) return null;
            // Owner receives the verified payload and Key the signature string.
            return new LicenseInfo(Validator.GetLicenseData().Payload, Validator.GetLicenseData().Signature);
        }

        /// <summary>
        /// Represents license details
        /// </summary>
        public sealed class LicenseInfo
        {
            /// <summary>
            /// Gets the owner.
            /// </summary>
            /// <value>
            /// The owner.
            /// </value>
            public string Owner { get; private set; }

            /// <summary>
            /// Gets the key.
            /// </summary>
            /// <value>
            /// The key.
            /// </value>
            public string Key { get; private set; }

            internal LicenseInfo(string owner, string key)
            {
                this.Owner = owner;
                this.Key = key;
            }
        }

        /// <summary>
        /// One instance holds the license state for the whole process, so every caller sees the
        /// same activation.
        /// </summary>
        internal static readonly LicenseValidator Validator = new LicenseValidator();

        internal sealed class LicenseValidator
        {
            internal Exception CreateException(string name, int limit)
            {
                return new Exception(string.Format(Resources.LazyStringTable.GetString67(), name, limit));
            }

            #region Fields and Constructors
            /// <summary>
            /// Defaults come from resources; the special-owner branch of Activate overwrites both,
            /// and EnsureValid puts OwnerName into its error text.
            /// </summary>
            internal string OwnerName = Resources.LazyStringTable.GetString68();
            internal string LicenseKey = Resources.LazyStringTable.GetString69();

            private readonly string invalidLicenseMessage = Resources.LazyStringTable.GetString70();
            private readonly string revokedLicenseMessage = Resources.LazyStringTable.GetString71();

            private readonly decimal[] revokedSerials = new decimal[]
            {
403916947251M,206382582731M,206373571034M,206372585405M,206329852916M,206309396780M,206305409945M,106236027838M,106213974691M,100886644221M,206189165489M,106100011909M,106107342799M,106109797657M,106112455756M,106118096602M,106138338202M,106144900213M,106156678951M,106172013472M,206174938979M,302906846241M,206053665590M,206043619958M,206039516924M,206039016365M,206024290922M,206016310208M,206014572866M,206010184400M,106003967838M,201896745231M,105992645619M,205957001405M,105953807328M,105950760624M,105942217962M,105933968181M,100886644221M,105897798519M,105886687014M,105862715319M,100886644221M,105825906015M,105798008646M,205794524795M,100886644221M,105729930798M,105715647021M,105700837710M,105699778383M,105699601536M,105690700890M,105673845174M,105666881157M,100886644221M,105611365947M,100886644221M,205536053642M,100886644221M,
            };

            private decimal serialBase = 123456;
            private decimal serialOffset = 789;

            /// <summary>
            /// VerifiedLength of -1 marks "never verified", which makes IsValid return false rather
            /// than throw.
            /// </summary>
            internal LicenseValidator()
            {
                this.licenseData = new LicenseData();
                this.licenseData.VerifiedLength = -1;
            }
            #endregion

            #region internal

            /// <summary>
            /// Null strings count as zero, e.g. a 10-char owner with a 172-char signature gives
            /// 182, the value Verify records on success.
            /// </summary>
            internal int GetDataLength()
            {
                return (this.licenseData.Payload != null ? this.licenseData.Payload.Length : 0) + (this.licenseData.Signature != null ? this.licenseData.Signature.Length : 0);
            }

            internal LicenseData GetLicenseData()
            {
                return this.licenseData;
            }

            internal bool IsValid()
            {
                if (licenseData.VerifiedLength < 0) return false;
                // Any change to the stored strings after verification alters the sum and is
                // reported as an invalid license.
                if (!this.GetDataLength().Equals(licenseData.VerifiedLength)) throw new Exception(this.invalidLicenseMessage);
                this.checkCount++;
                // Every 10000th successful check reruns the full Verify.
                if (this.checkCount % 10000 == 0) this.Verify();
                return true;
            }

            internal void EnsureValid()
            {
                // Throws a message built around OwnerName when no license has been verified.
                if (IsValid() && this.GetDataLength() == this.licenseData.VerifiedLength) return;
                throw new Exception(Resources.LazyStringTable.GetString72() + OwnerName + Resources.LazyStringTable.GetString73());
            }

            /// <summary>
            /// Reads the trailing run of digits, e.g. "Acme 1005" yields 1005. A payload not ending
            /// in a digit leaves the string empty, and Decimal.Parse then throws FormatException.
            /// </summary>
            private bool IsRevokedSerial(string serialNumber)
            {
                var serNum = serialNumber.ToCharArray();
                var digits = new List<char>();
                for (int i = serNum.Length - 1; i >= 0; i--)
                {
                    var c = serNum[i];
                    if(!Char.IsDigit(c)) 
                        break;

                    digits.Add(c);
                }
                digits.Reverse();
                var value = Decimal.Parse(new String(digits.ToArray()));

                for (int i = 0, s = this.revokedSerials.Length; i < s; i++)
                {
                    // Each entry is shifted by 123456 * 1000 + 789 = 123456789 before comparing
                    // with the parsed value.
                    if (this.revokedSerials[i] + (this.serialBase * 1000 + this.serialOffset) == value) return true;
                }

                return false;
            }

            private void Verify()
            {
                // The emptiness checks run before the revocation check, so IsRevokedSerial never
                // gets a null or empty payload.
                if (this.licenseData.Signature == null || this.licenseData.Signature.Length == 0) throw new Exception(this.invalidLicenseMessage);
                if (this.licenseData.Payload == null || this.licenseData.Payload.Length == 0) throw new Exception(this.invalidLicenseMessage);
                if (this.IsRevokedSerial(this.licenseData.Payload)) throw new Exception(this.revokedLicenseMessage);

                // Holds only the payload length until the signature passes. After a failed check
                // the lengths differ, so later IsValid calls throw.
                this.licenseData.VerifiedLength = this.licenseData.Payload.Length;
                byte[] signature = DecodeSignature(this.licenseData.Signature);

                // Null when the assembly has no strong-name key, which is rejected here.
                var publicKey = typeof(LicenseValidator).Assembly.GetName().GetPublicKey();
                if (publicKey == null) throw new Exception(Resources.LazyStringTable.GetString74());

                var payloadBytes = Encoding.UTF8.GetBytes(this.licenseData.Payload);
                using (var rsa = new RSACryptoServiceProvider())
                {
                    var keyParams = ReadKeyParameters(publicKey);
                    // Keeps the imported key out of the machine's key container.
                    rsa.PersistKeyInCsp = false;
                    rsa.ImportParameters(keyParams);

                    var sha1 = new SHA1CryptoServiceProvider();

                    try
                    {
                        // VerifyData hashes the UTF-8 payload with SHA-1 and checks it against the
                        // decoded signature. A false result and any crypto error both end in the
                        // same invalid-license message.
                        if (!rsa.VerifyData(payloadBytes, sha1, signature)) throw new Exception();
                        this.licenseData.VerifiedLength += this.licenseData.Signature.Length;
                    }
                    catch (Exception)
                    {
                        throw new Exception(this.invalidLicenseMessage);
                    }
                }
            }

            #endregion

            #region private
            internal void Activate(string owner, string key)
            {
                // A particular owner value only resets OwnerName and LicenseKey and leaves
                // licenseData untouched, so IsValid still returns false.
                if (owner == Resources.LazyStringTable.GetString75())
                {
                    OwnerName = Resources.LazyStringTable.GetString76();
                    LicenseKey = Resources.LazyStringTable.GetString77();
                    return;
                }
                // The strings are stored before verification, so they remain even when Verify
                // throws.
                licenseData.Signature = key;
                licenseData.Payload = owner;
                this.Verify();
            }

            /// <summary>
            /// A malformed Base64 string surfaces as the invalid-license message rather than
            /// FormatException.
            /// </summary>
            private byte[] DecodeSignature(string signature)
            {
                try
                {
                    return Convert.FromBase64String(signature);
                }
                catch
                {
                    throw new Exception(Resources.LazyStringTable.GetString70());
                }
            }

            private const int FieldLength = 4;
            private const int HeaderLength = 20;

            /// <summary>
            /// Reads the public exponent (bytes 28–31) and modulus (bytes 32–159) from the key
            /// blob. Each is reversed from the blob's little-endian order to the big-endian order
            /// RSAParameters expects. The method returns with just these two set, which is all
            /// signature verification needs.
            /// </summary>
            private static RSAParameters ReadKeyParameters(byte[] keyBlob)
            {
                var rsaParams = new RSAParameters();
                    
                // Rejects a null or empty blob before any offset is used.
                if (keyBlob == null || keyBlob.Length < 1)
                    throw new ArgumentNullException(Resources.LazyStringTable.GetString78());

                // get offsets
                int checkExponent = 1,
                    skipStart = HeaderLength + FieldLength,
                    skipLength = FieldLength,
                    startExponent = skipStart + skipLength,
                    exponentLength = 4,
                    startModulus = startExponent + exponentLength,
                    modulusLength = 128,
                    startP = startModulus + modulusLength,
                    pLength = 64,
                    startQ = startP + pLength,
                    qLength = 64,
                    startDP = startQ + qLength,
                    dpLength = 64,
                    startDQ = startDP + dpLength,
                    dqLength = 64,
                    startIq = startDQ + dqLength,
                    iqLength = 64,
                    startD = startIq + iqLength,
                    dLength = 128;

                // extract key data 
                rsaParams.Exponent = CopyBytes(keyBlob, startExponent, exponentLength);
                Array.Reverse(rsaParams.Exponent);
                rsaParams.Modulus = CopyBytes(keyBlob, startModulus, modulusLength);
                Array.Reverse(rsaParams.Modulus);
                if (checkExponent != 0) return rsaParams;
                rsaParams.P = CopyBytes(keyBlob, startP, pLength);
                Array.Reverse(rsaParams.P);
                rsaParams.Q = CopyBytes(keyBlob, startQ, qLength);
                Array.Reverse(rsaParams.Q);
                rsaParams.DP = CopyBytes(keyBlob, startDP, dpLength);
                Array.Reverse(rsaParams.DP);
                rsaParams.DQ = CopyBytes(keyBlob, startDQ, dqLength);
                Array.Reverse(rsaParams.DQ);
                rsaParams.InverseQ = CopyBytes(keyBlob, startIq, iqLength);
                Array.Reverse(rsaParams.InverseQ);
                rsaParams.D = CopyBytes(keyBlob, startD, dLength);
                Array.Reverse(rsaParams.D);

                return rsaParams;
            }

            /// <summary>
            /// Returns null instead of throwing when the source is shorter than offset + length;
            /// the Array.Reverse that follows then fails on the null.
            /// </summary>
            private static byte[] CopyBytes(byte[] source, int offset, int length)
            {
                if (source == null || source.Length < offset + length) return null;

                var result = new byte[length];
                Buffer.BlockCopy(source, offset, result, 0, length);
                return result;
            }
            #endregion

            private int checkCount;
            private LicenseData licenseData;
            /// <summary>
            /// A struct, so GetLicenseData hands out a copy and callers cannot modify the
            /// validator's stored fields.
            /// </summary>
            internal struct LicenseData
            {
                internal string Payload;
                internal string Signature;
                internal int VerifiedLength;
            }
        }
    }
}
