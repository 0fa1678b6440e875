using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Parses fixed DER layouts of RSA keys by matching the expected tag bytes in order. Any
    /// mismatch returns null, and any read past the end is caught and also returns null.
    /// BinaryReader reads 16-bit values little-endian, so each two-byte check has its bytes
    /// swapped: 30 81 reads as 0x8130.
    /// </summary>
    class DerCodec
    {
        /// <summary>
        /// Expects an unencrypted PKCS#8 PrivateKeyInfo holding an RSA key. The outer SEQUENCE must
        /// use a one- or two-byte long-form length, so a short-form length is rejected.
        /// </summary>
        public static RSACryptoServiceProvider DecodePrivateKeyInfo(byte[] pkcs8)
        {
            byte[] SeqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seq = new byte[15];

            // encoded OID sequence for  PKCS #1 rsaEncryption =  1.2.840.113549.1.1.1

            // ---------  Set up stream to read the asn.1 encoded PrivateKeyInfo  ------------
            MemoryStream mem = new MemoryStream(pkcs8);
            int lenstream = (int)mem.Length;
            BinaryReader binr = new BinaryReader(mem);
            byte bt = 0;
            ushort twobytes = 0;

            try
            {
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte();	//advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();	//advance 2 bytes
                else
                    return null;

                bt = binr.ReadByte();
                if (bt != 0x02)
                    return null;

                // Bytes 01 00 after the INTEGER tag: a version field of length 1 with value 0.
                twobytes = binr.ReadUInt16();
                if (twobytes != 0x0001)
                    return null;

                // Must match the algorithm identifier byte for byte, including its trailing NULL
                // parameters.
                seq = binr.ReadBytes(15);		//read the Sequence OID
                if (!SeqOID.SequenceEqual(seq))	//make sure Sequence for OID is correct
                    return null;

                bt = binr.ReadByte();
                if (bt != 0x04)	//expect an Octet string 
                    return null;

                bt = binr.ReadByte();		//read next byte, or next 2 bytes is  0x81 or 0x82; otherwise bt is the byte count
                if (bt == 0x81)
                    binr.ReadByte();
                else if (bt == 0x82)
                    binr.ReadUInt16();
                //------ at this stage, the remaining sequence should be the RSA private key

                byte[] rsaprivkey = binr.ReadBytes((int)(lenstream - mem.Position));
                // rsaprivkey holds everything after the octet string header, whatever length it
                // declared, and is parsed as a PKCS#1 RSAPrivateKey.
                RSACryptoServiceProvider rsacsp = DecodeRSAPrivateKey(rsaprivkey);
                return rsacsp;
            }

            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Closing the reader also closes the underlying MemoryStream.
                binr.Close();
            }
        }

        /// <summary>
        /// Parses a PKCS#1 RSAPrivateKey: outer SEQUENCE, version 0, then eight INTEGERs in the
        /// fixed order read below.
        /// </summary>
        public static RSACryptoServiceProvider DecodeRSAPrivateKey(byte[] privkey)
        {
            byte[] MODULUS, E, D, P, Q, DP, DQ, IQ;

            // ---------  Set up stream to decode the asn.1 encoded RSA private key  ------
            MemoryStream mem = new MemoryStream(privkey);
            BinaryReader binr = new BinaryReader(mem);    //wrap Memory Stream with BinaryReader for easy reading
            byte bt = 0;
            ushort twobytes = 0;
            int elems = 0;
            try
            {
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte();	//advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();	//advance 2 bytes
                else
                    return null;

                // Bytes 02 01 start an INTEGER of length 1, and the next byte must be 0, so only
                // version 0 is accepted.
                twobytes = binr.ReadUInt16();
                if (twobytes != 0x0102) //version number
                    return null;
                bt = binr.ReadByte();
                if (bt != 0x00)
                    return null;


                //------  all private key components are Integer sequences ----
                elems = GetIntegerSize(binr);
                // GetIntegerSize leaves the reader on the first non-zero byte, so each array is
                // the unsigned big-endian value RSAParameters takes, without the DER sign byte.
                MODULUS = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                E = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                D = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                P = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                Q = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                DP = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                DQ = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                IQ = binr.ReadBytes(elems);

                // ------- create RSACryptoServiceProvider instance and initialize with private key -----

                var RSA = new RSACryptoServiceProvider();
                RSAParameters RSAparams = new RSAParameters();
                RSAparams.Modulus = MODULUS;
                RSAparams.Exponent = E;
                RSAparams.D = D;
                RSAparams.P = P;
                RSAparams.Q = Q;
                RSAparams.DP = DP;
                RSAparams.DQ = DQ;
                RSAparams.InverseQ = IQ;
                RSA.ImportParameters(RSAparams);
                return RSA;
            }

            catch (Exception)
            {
                return null;
            }

            finally
            {
                binr.Close();
            }

        }

        /// <summary>
        /// Parses an X.509 SubjectPublicKeyInfo holding an RSA key. The outer SEQUENCE, the BIT
        /// STRING and the inner SEQUENCE must all use long-form lengths.
        /// </summary>
        public static RSACryptoServiceProvider DecodeX509PublicKey(byte[] x509key)
        {
            byte[] SeqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seq = new byte[15];
            // encoded OID sequence for  PKCS #1 rsaEncryption OBJECT IDENTIFIER ::= { 1 2 840 113549 1 1 1 }

            // ---------  Set up stream to read the asn.1 encoded SubjectPublicKeyInfo  ------------
            MemoryStream mem = new MemoryStream(x509key);
            BinaryReader binr = new BinaryReader(mem);    //wrap Memory Stream with BinaryReader for easy reading
            byte bt = 0;
            ushort twobytes = 0;

            try
            {
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte();	//advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();	//advance 2 bytes
                else
                    return null;

                seq = binr.ReadBytes(15);		//read the Sequence OID
                if (!SeqOID.SequenceEqual(seq))	//make sure Sequence for OID is correct
                    return null;

                twobytes = binr.ReadUInt16();	//read the next two bytes
                if (twobytes == 0x8103)			//data read as little endian order (actual data order for Bit String is 03 81)
                    binr.ReadByte();	        //advance 1 byte
                else if (twobytes == 0x8203)
                    binr.ReadInt16();			//advance 2 bytes
                else
                    return null;

                // The first BIT STRING content byte is the unused-bits count.
                bt = binr.ReadByte();
                if (bt != 0x00)		//expect null byte next
                    return null;

                twobytes = binr.ReadUInt16();		//read the next two bytes
                byte lowbyte = 0x00;
                byte highbyte = 0x00;
                if (twobytes == 0x8130)
                    binr.ReadByte();	            //advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();			  //advance 2 bytes
                else
                    return null;

                twobytes = binr.ReadUInt16();		//read the next two bytes
                if (twobytes == 0x8102)				//data read as little endian order (actual data order for Integer is 02 81)
                    lowbyte = binr.ReadByte();		// read next bytes which is bytes in modulus
                else if (twobytes == 0x8202)
                {
                    highbyte = binr.ReadByte();													//advance 2 bytes
                    lowbyte = binr.ReadByte();
                }
                else
                    return null;

                // For 82 01 01, highbyte and lowbyte are both 0x01 and modsize is 257. For 81 80,
                // highbyte stays 0 and modsize is 128.
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };   //reverse byte order since asn.1 key uses big endian order
                int modsize = BitConverter.ToInt32(modint, 0);

                // Peeks at the first modulus byte and rewinds, so the position only moves if it is
                // a sign padding zero. For example, 257 bytes with a leading 00 give 256.
                byte firstbyte = binr.ReadByte();
                binr.BaseStream.Seek(-1, SeekOrigin.Current);

                if (firstbyte == 0x00)
                {	//if first byte (highest order) of modulus is zero, don't include it
                    binr.ReadByte();		//skip this null byte
                    modsize -= 1;	//reduce modulus buffer size by 1
                }

                byte[] MODULUS = binr.ReadBytes(modsize);	//read the modulus bytes

                if (binr.ReadByte() != 0x02)			//expect an Integer for the exponent data
                    return null;
                // The exponent length is taken from a single byte as a short-form length.
                int expbytes = (int)binr.ReadByte();		// should only need one byte for actual exponent data (for all useful values)
                byte[] exponent = binr.ReadBytes(expbytes);

                // ------- create RSACryptoServiceProvider instance and initialize with public key -----
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                RSAParameters RSAKeyInfo = new RSAParameters();
                RSAKeyInfo.Modulus = MODULUS;
                RSAKeyInfo.Exponent = exponent;
                RSA.ImportParameters(RSAKeyInfo);

                return RSA;
            }

            catch (Exception)
            {
                return null;
            }
            finally { binr.Close();}
        }

        /// <summary>
        /// Reads an INTEGER header and returns its content length minus any leading zero bytes,
        /// leaving the reader on the first non-zero byte. Returns 0 if the tag is not INTEGER. For
        /// example, 02 81 81 00 gives 129, then 128 after dropping the zero.
        /// </summary>
        private static int GetIntegerSize(BinaryReader binr)
        {
            byte bt = 0;
            byte lowbyte = 0x00;
            byte highbyte = 0x00;
            int count = 0;
            bt = binr.ReadByte();
            if (bt != 0x02)        //expect integer
                return 0;
            bt = binr.ReadByte();

            if (bt == 0x81)
                count = binr.ReadByte();	// data size in next byte
            else
                if (bt == 0x82)
            {
                highbyte = binr.ReadByte();	// data size in next 2 bytes
                lowbyte = binr.ReadByte();
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                count = BitConverter.ToInt32(modint, 0);
            }
            else
            {
                count = bt;		// we already have the data size
            }



            // The loop exits only after consuming the first non-zero byte, which the Seek below
            // puts back.
            while (binr.ReadByte() == 0x00)
            {	//remove high order zeros in data
                count -= 1;
            }
            binr.BaseStream.Seek(-1, SeekOrigin.Current);		//last ReadByte wasn't a removed zero, so back up a byte
            return count;
        }
    }
}
