/*
 * Loads product branding once, in the static constructor. An encrypted file is decrypted, parsed
 * as XML, and its /Brand elements fill the read-only fields; a missing file or any exception while
 * locating, decrypting or parsing it leaves built-in defaults and sets IsDefault to true. The name
 * fields and Logo are required elements, while colours and file names are optional and parsed by
 * forgiving helpers. The public methods only read these fields, so every value stays fixed for the
 * life of the app domain.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.Security.Cryptography;

namespace Mivolor.VMS
{
    public static class Brand
    {
        private const string DEFAULT_CONFIG_FILE_NAME = "Mivolor.config";
        private const string DEFAULT_FLAGS_FILE_NAME = "Mivolor.flags";
        private const string DEFAULT_KEY_FILE_NAME = "Mivolor.key";

        /// <summary>
        /// Config file name
        /// </summary>
        public const string ConfigName = "Brand.econfig";
        /// <summary>
        /// The three file names come from optional elements; an absent or blank element falls back
        /// to the private default names.
        /// </summary>
        public static readonly string ConfigFileName;
        public static readonly string FlagsFileName;
        public static readonly string KeyFileName;
        public static readonly string BrandName;
        public static readonly string ProductShortName;
        public static readonly string ProductLongName;
        public static readonly string VendorName;
        public static readonly string WebSite;
        public static readonly string Email;
        /// <summary>
        /// Raw image bytes decoded from Base64; null when the defaults are in use.
        /// </summary>
        public static readonly byte[] Logo;
        /// <summary>
        /// True when no branding file was found or loading it failed at any step.
        /// </summary>
        public static readonly bool IsDefault;
        /// <summary>
        /// The colour fields are assigned only on a successful load; null means the caller should
        /// keep its own colour.
        /// </summary>
        public static readonly Color? BackgroundColor;
        public static readonly Color? BackgroundColorTransparent;
        public static readonly Color? TextForeColor;
        public static readonly Color? TextForeColorTransparent;
        public static readonly Color? GridBorderCellColor;
        public static readonly Color? GridSelectedCellColor;
        public static readonly Color? ConfigurationHeadersForeground;
        public static readonly Color? ConfigurationHeadersBackground;
        public static readonly Color? CameraCellHeaderTextColor;
        public static readonly Color? LifeViewHeaderStartColor;
        public static readonly Color? LifeViewHeaderEndColor;

        static Brand()
        {
            try
            {
                // Trailing backslashes are trimmed so GetParent moves up one real level. For
                // example, an app path of C:\Sites\App\ gives webAppDirInfo C:\Sites and
                // rootDirInfo C:\.
                DirectoryInfo webAppDirInfo = Directory.GetParent(System.Web.HttpRuntime.AppDomainAppPath.TrimEnd(new char[] { '\\' }));
                DirectoryInfo rootDirInfo = Directory.GetParent(webAppDirInfo.ToString());

                string configFile = Path.Combine(rootDirInfo.ToString(), ConfigName);

                // The root directory is checked first, so when both locations hold the file, the
                // one in the root wins.
                if (!File.Exists(configFile))
                {
                    configFile = Path.Combine(webAppDirInfo.ToString(), ConfigName);
                }

                if (File.Exists(configFile))
                {
                    // Decryption throws on a wrong key or corrupt data, and the catch below turns
                    // that into the default branding.
                    byte[] decBuffer = DecryptBytes(File.ReadAllBytes(configFile));

                    using (var decStream = new MemoryStream(decBuffer))
                    {
                        var xmlBrand = new XmlDocument();
                        xmlBrand.Load(decStream);

                        // If the root element or any of the six name elements or Logo is missing,
                        // SelectSingleNode returns null. The NullReferenceException that follows
                        // lands in the catch, and the defaults are used.
                        var xmlNode = xmlBrand.SelectSingleNode("/Brand");

                        BrandName = xmlNode.SelectSingleNode("BrandName").InnerText;
                        ProductShortName = xmlNode.SelectSingleNode("ProductShortName").InnerText;
                        ProductLongName = xmlNode.SelectSingleNode("ProductLongName").InnerText;
                        VendorName = xmlNode.SelectSingleNode("VendorName").InnerText;
                        WebSite = xmlNode.SelectSingleNode("WebSite").InnerText;
                        Email = xmlNode.SelectSingleNode("Email").InnerText;

                        Logo = Convert.FromBase64String(xmlNode.SelectSingleNode("Logo").InnerText);
                        BackgroundColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("BackgroundColor"));
                        BackgroundColorTransparent = ColorFromNodeSafe(xmlNode.SelectSingleNode("BackgroundColorTransparent"));
                        TextForeColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("TextForeColor"));
                        TextForeColorTransparent = ColorFromNodeSafe(xmlNode.SelectSingleNode("TextForeColorTransparent"));
                        GridBorderCellColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("GridBorderCellColor"));
                        GridSelectedCellColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("GridSelectedCellColor"));
                        ConfigurationHeadersForeground = ColorFromNodeSafe(xmlNode.SelectSingleNode("ConfigurationHeadersForeground"));
                        ConfigurationHeadersBackground = ColorFromNodeSafe(xmlNode.SelectSingleNode("ConfigurationHeadersBackground"));
                        CameraCellHeaderTextColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("CameraCellHeaderTextColor"));
                        LifeViewHeaderStartColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("LifeViewHeaderStartColor"));
                        LifeViewHeaderEndColor = ColorFromNodeSafe(xmlNode.SelectSingleNode("LifeViewHeaderEndColor"));

                        // StringFromNodeSafe never throws, so once the colours are set, nothing
                        // after this point can abort the load.
                        ConfigFileName = StringFromNodeSafe(xmlNode.SelectSingleNode("ConfigFileName"), DEFAULT_CONFIG_FILE_NAME);
                        FlagsFileName = StringFromNodeSafe(xmlNode.SelectSingleNode("FlagsFileName"), DEFAULT_FLAGS_FILE_NAME);
                        KeyFileName = StringFromNodeSafe(xmlNode.SelectSingleNode("KeyFileName"), DEFAULT_KEY_FILE_NAME);

                        IsDefault = false;
                    }
                    // Returning here skips the default assignments. It is reached only after every
                    // field has been read from the file.
                    return;
                }
            }
            catch { }

            // Reached when no file exists or when loading threw. These lines overwrite any name
            // fields already read from a partly processed file, while the colours stay null.
            ConfigFileName = DEFAULT_CONFIG_FILE_NAME;
            FlagsFileName = DEFAULT_FLAGS_FILE_NAME;
            KeyFileName = DEFAULT_KEY_FILE_NAME;
            BrandName = "Mivolor";
            ProductShortName = "Mivolor VMS";
            ProductLongName = "Mivolor Video Management System";
            VendorName = "Mivolor Lab";
            WebSite = "http://www.vendor.example";
            Email = "support@vendor.example";
            Logo = null;
            IsDefault = true;
        }

        public static string GetClientNameEN()
        {
            return ProductShortName + " Client";
        }

        public static string GetServerNameEN()
        {
            return ProductShortName + " Server";
        }

        public static string GetLPRServiceNameEN()
        {
            return BrandName + " LPR Module";
        }

        /// <summary>
        /// Extracts logo image in safe way.
        /// </summary>
        /// <returns>Logo image or null if there is no logo image.</returns>
        public static Image ExtractLogoSafe()
        {
            // Builds a new Image on each call. Invalid image bytes are caught and give null, the
            // same result as having no logo.
            try
            {
                if (Logo != null)
                {
                    // The stream stays open as long as the image, which reads from it.
                    return Image.FromStream(new MemoryStream(Logo));
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Splits on ';' or ','. One part is a colour name; three parts are red, green and blue
        /// with full alpha; four parts put alpha first. For example, "255;0;0" gives opaque red and
        /// "128,255,0,0" gives half-transparent red. Two or five parts, non-numeric parts, or
        /// values outside 0 to 255 (which make FromArgb throw) all give null.
        /// </summary>
        private static Color? ColorFromNodeSafe(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                try
                {
                    char[] separators = new char[] { ';', ',' };
                    string[] colorParts = xmlNode.InnerText.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    if (colorParts.Length == 1)
                        return Color.FromName(colorParts[0]);
                    if (colorParts.Length == 3)
                        return Color.FromArgb(Int32.Parse(colorParts[0].Trim()), Int32.Parse(colorParts[1].Trim()), Int32.Parse(colorParts[2].Trim()));
                    if (colorParts.Length == 4)
                        return Color.FromArgb(Int32.Parse(colorParts[0].Trim()), Int32.Parse(colorParts[1].Trim()), Int32.Parse(colorParts[2].Trim()), Int32.Parse(colorParts[3].Trim()));
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Whitespace-only text counts as absent, so an element such as &lt;KeyFileName&gt;
        /// &lt;/KeyFileName&gt; yields the default name.
        /// </summary>
        private static string StringFromNodeSafe(XmlNode xmlNode, string defaultValue)
        {
            if (xmlNode != null && !String.IsNullOrWhiteSpace(xmlNode.InnerText))
            {
                return xmlNode.InnerText;
            }

            return defaultValue;
        }

        /// <summary>
        /// Encodes the bitmap as JPEG and returns its bytes, or null if saving fails.
        /// </summary>
        private static byte[] ImageToBytes(Bitmap bitmap)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, ImageFormat.Jpeg);

                    // The buffer is sized to the whole stream and the position is rewound to 0,
                    // because Save leaves the position at the end.
                    byte[] buffer = new byte[memoryStream.Length];

                    memoryStream.Position = 0;
                    memoryStream.Read(buffer, 0, buffer.Length);

                    return buffer;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypts with DES, using the same ASCII-derived bytes as both key and IV. The ciphertext
        /// is written through a decrypting CryptoStream into a memory stream.
        /// </summary>
        private static byte[] DecryptBytes(byte[] inBuffer)
        {
            byte[] keyIV = Encoding.ASCII.GetBytes("CHANGEME");

            using (var DESProvider = new DESCryptoServiceProvider())
            {
                using (var cryptoTransform = DESProvider.CreateDecryptor(keyIV, keyIV))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var dcStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                        {
                            dcStream.Write(inBuffer, 0, inBuffer.Length);
                            // FlushFinalBlock processes the last block and strips padding. Reading
                            // the memory stream before this call would miss the final block, and
                            // bad padding throws here.
                            dcStream.FlushFinalBlock();

                            // The read happens inside the CryptoStream's using block, because
                            // disposing the CryptoStream also closes the memory stream beneath it.
                            byte[] outBuffer = new byte[memoryStream.Length];

                            memoryStream.Position = 0;
                            memoryStream.Read(outBuffer, 0, outBuffer.Length);

                            return outBuffer;
                        }
                    }
                }
            }
        }
    }
}
