using System;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Converts numbers to their Spanish description in words.
    /// </summary>
    public class NumerosEnLetras
    {
        /// <summary>
        /// Obtiene la parte entera del importe con letra
        /// </summary>
        /// <param name="value">Valor original: 1250.00</param>
        /// <returns>El texto respectivo: MIL DOSCIENTOS CINCUENTA</returns>
        public static string ParteEntera(decimal value)
        {
            // toText keeps no state between calls, so a new instance per call costs nothing more
            // than the allocation.
            NumerosEnLetras objNumerosEnLetras;

            objNumerosEnLetras = new NumerosEnLetras();

            return objNumerosEnLetras.enletras(value);
        }


        /// <summary>
        /// Obtiene la parte entera del importe con letra
        /// </summary>
        /// <param name="value">Valor original: 1250</param>
        /// <returns>El texto respectivo: MIL DOSCIENTOS CINCUENTA</returns>
        public static string ParteEntera(long value)
        {
            NumerosEnLetras objNumerosEnLetras;

            objNumerosEnLetras = new NumerosEnLetras();

            return objNumerosEnLetras.enletras(value);
        }


        /// <summary>
        /// Obtiene la parte entera del importe con letra
        /// </summary>
        /// <param name="value">Valor original: 1250.00</param>
        /// <returns>El texto respectivo: MIL DOSCIENTOS CINCUENTA</returns>
        public static string ParteEntera(string value)
        {
            NumerosEnLetras objNumerosEnLetras;

            objNumerosEnLetras = new NumerosEnLetras();
            // A string that cannot be parsed as a number gives "" rather than an exception.
            return objNumerosEnLetras.enletras(value);
        }


        /// <summary>
        /// Obtiene la parte decimal del importe
        /// </summary>
        /// <param name="value">Valor original: 1250.30</param>
        /// <returns>El texto respectivo: 30/100</returns>
        public static string ParteDecimal(double value)
        {
            // Convert.ToDecimal on a double keeps about 15 significant digits, so small binary
            // errors are dropped before the cents are taken.
            return ParteDecimal(Convert.ToDecimal(value));
        }


        /// <summary>
        /// Obtiene la parte decimal del importe
        /// </summary>
        /// <param name="value">Valor original: 1250.30</param>
        /// <returns>El texto respectivo: 30/100</returns>
        public static string ParteDecimal(decimal value)
        {
            // Only the fraction is kept: 1250.30 becomes 0.30. Negative values give a negative
            // fraction, which the check below returns as "00/100".
            value -= decimal.Truncate(value);

            // The fraction times 100 is formatted with two digits, rounded: 0.30 gives "30/100",
            // and 0.305 gives "31/100" (or "30/100" depending on rounding of ToString).
            if (value <= 0) return "00/100";
            else return (value * 100).ToString("00") + "/100";
        }


        /// <summary>
        /// Convert an long integer into words.
        /// </summary>
        /// <param name="num">The number to be converted.</param>
        /// <returns>The number in words.</returns>
        public string enletras(long num)
        {
            return toText(num);
        }

        /// <summary>
        /// Convert an Integer into words.
        /// </summary>
        /// <param name="num">The number to be converted.</param>
        /// <returns>The description of the number passed in words.</returns>
        public string enletras(int num)
        {
            return toText(Convert.ToInt64(num));

        }

        /// <summary>
        /// Convert a Decimal into words.
        /// </summary>
        /// <param name="num">The Decimal value to be converted into words.</param>
        /// <returns>The number in words.</returns>
        public string enletras(decimal num)
        {
            long i;
            // Truncation drops the cents, so 1250.99 reads MIL DOSCIENTOS CINCUENTA; the cents
            // come from ParteDecimal.
            i = Convert.ToInt64(Math.Truncate(num));
            return toText(i);
        }


        /// <summary>
        /// Convert a string containing a number into words.
        /// </summary>
        /// <param name="num">The string containing the number.</param>
        /// <returns>The description of the number passed in words.</returns>
        public string enletras(String num)
        {
            decimal sourceNumber;
            long i;

            try
            {
                // Convert.ToDecimal uses the current culture, so the decimal separator it expects
                // depends on the machine settings.
                sourceNumber = Convert.ToDecimal(num);
            }
            catch
            {
                return "";
            }

            // Values beyond the long range make Convert.ToInt64 throw; only the parse above is
            // caught.
            i = Convert.ToInt64(Math.Truncate(sourceNumber));

            return toText(i);
        }


        /// <summary>
        /// Translates (converts) the input number to its corresponding description in words.
        /// </summary>
        /// <param name="value">The number to translate.</param>
        /// <returns>The description of the number passed in words.</returns>
        private string toText(long value)
        {
            // Each range below relies on every smaller range being tested first; reordering the
            // branches changes the words produced.
            string Num2Text = "";

            // Negative numbers are spelled by their absolute value; they are not spelled as
            // negatives.
            if (value < 0) value = Math.Abs(value);
            if (value == 0) Num2Text = "CERO";

            else if (value == 1) Num2Text = "UNO";

            else if (value == 2) Num2Text = "DOS";

            else if (value == 3) Num2Text = "TRES";

            else if (value == 4) Num2Text = "CUATRO";

            else if (value == 5) Num2Text = "CINCO";

            else if (value == 6) Num2Text = "SEIS";

            else if (value == 7) Num2Text = "SIETE";

            else if (value == 8) Num2Text = "OCHO";

            else if (value == 9) Num2Text = "NUEVE";

            else if (value == 10) Num2Text = "DIEZ";

            else if (value == 11) Num2Text = "ONCE";

            else if (value == 12) Num2Text = "DOCE";

            else if (value == 13) Num2Text = "TRECE";

            else if (value == 14) Num2Text = "CATORCE";

            else if (value == 15) Num2Text = "QUINCE";

            else if (value < 20) Num2Text = "DIECI" + toText(value - 10);

            else if (value == 20) Num2Text = "VEINTE";

            else if (value < 30) Num2Text = "VEINTI" + toText(value - 20);

            else if (value == 30) Num2Text = "TREINTA";

            else if (value == 40) Num2Text = "CUARENTA";

            else if (value == 50) Num2Text = "CINCUENTA";

            else if (value == 60) Num2Text = "SESENTA";

            else if (value == 70) Num2Text = "SETENTA";

            else if (value == 80) Num2Text = "OCHENTA";

            else if (value == 90) Num2Text = "NOVENTA";

            else if (value < 100) Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 10)) * 10) + " Y " + toText(value % 10);

            else if (value == 100) Num2Text = "CIEN";

            else if (value < 200) Num2Text = "CIENTO " + toText(value - 100);

            else if ((value == 200) || (value == 300) || (value == 400) || (value == 600) || (value == 800)) Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 100))) + "CIENTOS";

            else if (value == 500) Num2Text = "QUINIENTOS";

            else if (value == 700) Num2Text = "SETECIENTOS";

            else if (value == 900) Num2Text = "NOVECIENTOS";

            else if (value < 1000) Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 100) * 100)) + " " + toText(value % 100);

            else if (value == 1000) Num2Text = "MIL";

            else if (value < 2000) Num2Text = "MIL " + toText(value % 1000);

            else if (value < 1000000)
            {
                // The thousands count is spelled by recursion: 21000 gives VEINTIUNO MIL, because
                // 1 is always spelled UNO.
                Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 1000))) + " MIL";
                // The remainder is added only when non-zero, so 5000 gives CINCO MIL and not CINCO
                // MIL CERO.
                if ((value % 1000) > 0) Num2Text = Num2Text + " " + toText(value % 1000);
            }

            else if (value == 1000000) Num2Text = "UN MILLON";

            else if (value < 2000000) Num2Text = "UN MILLON " + toText(value % 1000000);

            else if (value < 1000000000000)
            {
                // 2500000 gives DOS MILLONES QUINIENTOS MIL; millions run up to 999999 million
                // before billions, following the long scale where a billion is 10^12.
                Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 1000000))) + " MILLONES";

                // This expression is value modulo 1000000, worked out in decimal; the remainder is
                // appended only when it is above zero.
                if ((Convert.ToDecimal(value) - Math.Truncate(Convert.ToDecimal(value) / 1000000) * 1000000) > 0)
                    Num2Text = Num2Text + " " + toText(Convert.ToInt64(Convert.ToDecimal(value) - Math.Truncate(Convert.ToDecimal(value) / 1000000) * 1000000));
            }

            else if (value == 1000000000000L) Num2Text = "UN BILLON";

            else if (value < 2000000000000L) Num2Text = "UN BILLON " + toText(Convert.ToInt64(Convert.ToDecimal(value) - Math.Truncate(Convert.ToDecimal(value) / 1000000000000L) * 1000000000000L));

            else
            {
                Num2Text = toText(Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value) / 1000000000000L))) + " BILLONES";

                if ((Convert.ToDecimal(value) - Math.Truncate(Convert.ToDecimal(value) / 1000000000000L) * 1000000000000L) > 0)
                    Num2Text = Num2Text + " " + toText(Convert.ToInt64(Convert.ToDecimal(value) - Math.Truncate(Convert.ToDecimal(value) / 1000000000000L) * 1000000000000L));
            }
            // Words are upper case with single spaces, such as DOSCIENTOS CINCUENTA Y TRES for
            // 253.
            return Num2Text;

        }
    }
}
