/*
 * Parses the raw text of magnetic stripe tracks 1 and 2 into an MsrFieldData. Track 1 is split on
 * '^' into account, name and trailing data, and the name is split further on '/', spaces and '.'.
 * Track 2 is then split on '=' to supply its discretionary bytes, and it fills the account number,
 * expiration date and service code only where track 1 left them with zero length.
 */
using System;
using Diagnostics = System.Diagnostics;
using Microsoft.PointOfService.BaseServiceObjects;

namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
    /// <summary>
    /// Summary description for MsrDataParser.
    /// </summary>
    public sealed class MsrDataParser
    {
        /// <summary>
        /// The private constructor stops instances from being created, so the class is used only
        /// through its static methods.
        /// </summary>
        private MsrDataParser()
        {
        }

        #region Public Static Methods
        /// <summary>
        /// This function parses the Tracks 1 and 2 to the MSR field Data
        /// </summary>
        /// <returns>MsrFieldData</returns>
        public static MsrFieldData ParseIsoData(string track1Data, string track2Data)
        {
            byte[] byteStr;
            MsrFieldData fieldData = new MsrFieldData();

            //Track 1

            string[] fields;
            string[] fields2;
            string[] fields3;
            // Track 1 is used only if it splits into exactly three parts and the first starts with
            // 'B' or 'b'; otherwise every track-1 field is skipped. For example,
            // "B4111^DOE/JOHN^2512101xyz" gives "B4111", "DOE/JOHN" and "2512101xyz".
            fields = track1Data.Trim().Split(("^").ToCharArray());
            if ((fields.Length == 3) && (fields[0].Length > 0) && (fields[0][0] == 'B' || fields[0][0] == 'b'))
            {
                if (fields[0].Length > 1)
                    fieldData.AccountNumber = fields[0].Substring(1);
                // Each length check guards the Substring after it. With "2512101xyz" this gives
                // expiration "2512", service code "101" and discretionary bytes for "xyz".
                if (fields[2].Length > 3)
                    fieldData.ExpirationDate = fields[2].Substring(0, 4);
                if (fields[2].Length > 6)
                    fieldData.ServiceCode = fields[2].Substring(4, 3);
                if (fields[2].Length > 7)
                {
                    byteStr = StringToByteArray(fields[2].Substring(7));
                    fieldData.Track1DiscretionaryData = byteStr;
                }

                //Note:one more spaces are treated as separete names
                //So we can use spaces in between if they are required
                fields2 = fields[1].Trim().Split(("/").ToCharArray());
                // coorect format will split into two parts
                if (fields2.Length == 2)
                {
                    // For account numbers starting with "59", the first three characters of the
                    // surname part are dropped. A part of exactly three characters therefore
                    // yields an empty surname.
                    if (fieldData.AccountNumber.StartsWith("59"))
                    {
                        if (fields2[0].Length > 2)
                            fieldData.Surname = fields2[0].Substring(3).Trim();
                    }
                    else
                    {
                        fieldData.Surname = fields2[0].Trim();
                    }

                    // if there is another level of parsing, it will be done
                    fields3 = fields2[1].Trim().Split((" ").ToCharArray());
                    if (fields3 != null)
                    {
                        if (fields3.Length > 0)
                            fieldData.FirstName = fields3[0].Trim();
                        if (fields3.Length > 1)
                        {
                            // needs to split 2 if there is more than one part
                            fields3[1] = fields3[1].Trim();
                            // A second name word such as "Q.DR" splits on '.' into middle initial
                            // "Q" and title "DR". Without a dot, the whole word becomes the middle
                            // initial.
                            string[] fields4 = fields3[1].Split(".".ToCharArray());
                            if (fields4.Length < 2)
                            {
                                fieldData.MiddleInitial = fields3[1].Trim();
                            }
                            else
                            {
                                fieldData.MiddleInitial = fields4[0].Trim();
                                fieldData.Title = fields4[1].Trim();
                            }
                        }
                    }
                }
                else
                {
                    // When the name has no single '/', it is read by spaces as first name, then
                    // either surname alone (two words) or middle initial, surname and suffix.
                    fields3 = fields[1].Trim().Split((" ").ToCharArray());
                    if (fields3.Length > 0)
                        fieldData.FirstName = fields3[0].Trim();
                    if (fields3.Length == 2)
                    {
                        fieldData.Surname = fields3[1].Trim();
                    }
                    else if (fields3.Length > 2)
                    {
                        fieldData.MiddleInitial = fields3[1].Trim();
                        fieldData.Surname = fields3[2].Trim();
                        if (fields3.Length > 3)
                            fieldData.Suffix = fields3[3].Trim();
                    }
                }
            }
            //Track 2
            fields3 = track2Data.Trim().Split(("=").ToCharArray());
            // After the '=', characters 0–3 are the expiration date, 4–6 the service code and 7
            // onward the discretionary data. For example, "4111=2512101999" gives discretionary
            // bytes for "999".
            if (fields3.Length == 2)
            {
                if (fields3[1].Length > 7)
                {
                    byteStr = StringToByteArray(fields3[1].Substring(7));
                    fieldData.Track2DiscretionaryData = byteStr;
                }
                if (fieldData.AccountNumber.Length == 0)
                    fieldData.AccountNumber = fields3[0].Trim();
                if (fieldData.ExpirationDate.Length == 0 && fields3[1].Length > 3)
                    fieldData.ExpirationDate = fields3[1].Substring(0, 4);
                if (fieldData.ServiceCode.Length == 0 && fields3[1].Length > 6)
                    fieldData.ServiceCode = fields3[1].Substring(4, 3);
            }

            return fieldData;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Convert a string to an array of bytes.
        /// </summary>
        private static byte[] StringToByteArray(string source)
        {
            // Each character becomes one byte holding its code. Convert.ToByte throws
            // OverflowException for any character above 255.
            char[] charArray = source.ToCharArray();
            byte[] retBytes = new byte[charArray.Length];
            int temp=0;
            foreach (
                char item in charArray)
             {
               retBytes[temp] = Convert.ToByte(item);
               temp++;
              }
            return retBytes;
        }
        #endregion
    }


}
