/*
 * Sends the image arguments as one MMS slideshow and prints what the gateway reports back.
 * Arguments are the gateway URL, the user name, the password, the recipients separated by
 * semicolons, and one or more image paths. Each accepted image is converted once. The same bytes
 * become both an image-only slide and a Base64 attachment under one name, and the generated SMIL
 * refers to the slide by that name. The exit code is 2 for a usage error, 1 if sending throws, and
 * 0 otherwise.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GARMENIA.App.Client.MMS.Web.UI;
using GARMENIA.MMS.Enums;
using GARMENIA.MMS.Smil;

namespace GARMENIA.Examples
{
    /// <summary>
    /// Sends image files as an MMS slideshow through the gateway, then reads back statuses, account info and inbox.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: mono MmsExample.exe GATEWAY_URL USERNAME PASSWORD NUMBER[;NUMBER...] IMAGE...");
                return 2;
            }

            var document = new MmsDocument();
            var message = new MmsMessage { Subject = "GARMENIA.MMS example" };
            foreach (var path in args.Skip(4))
            {
                // A path such as "photo.JPG" gives "JPG". The tests show the format checks ignore
                // case.
                var extension = Path.GetExtension(path).TrimStart('.');
                if (!MMRules.IsValidImageFormat(extension))
                {
                    Console.WriteLine("skipped " + path + ": not an MMS image format");
                    continue;
                }

                // The 176x144 target matches the slide size set below. The MMRules tests show that
                // a gif comes back as the same array and is not resized.
                var image = MMRules.ConvertImage(File.ReadAllBytes(path), new Size(176, 144), extension);
                // For example, "jpg" maps to ImageFormat.Jpeg, which gives "image/jpeg".
                var mimeType = "image/" + MMRules.GetImageFormat(extension).ToString().ToLowerInvariant();
                var name = Path.GetFileName(path);
                // SlideIndex is read before Add, so the first accepted image gets index 0. Skipped
                // files use no index.
                document.Slides.Add(new MmsSlide
                {
                    LayoutTemplate = SlideLayoutTeamplate.ImageOnly,
                    Width = 176,
                    Height = 144,
                    Image = new MediaData { FileName = name, MimeType = mimeType, Data = image, SlideIndex = document.Slides.Count }
                });
                message.AddAttachment(name, mimeType, ETransferEncodingTypes.Base64WithBreaks, image);
            }
            message.Smil = document.ToSmil();
            message.Recipients.AddRange(args[3].Split(';'));

            MmsMessage sent;
            try
            {
                sent = message.Send(new Uri(args[0]), args[1], args[2]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("gateway error: " + e.Message);
                return 1;
            }

            var service = WebService.Instance;
            foreach (var id in sent.MessageIds)
            {
                var status = service.GetStatus(id);
                Console.WriteLine("message " + id + ": " + status.Status + " " + status.DeliveredTime);
            }
            foreach (var item in service.GetAccountInfo())
                Console.WriteLine("account " + item.Key + ": " + item.Value);
            // GetMessage reads the head of the inbox without removing it, and MoveNextMessage
            // drops that head. The loop ends when the reply is null or empty.
            for (var inbound = service.GetMessage(); inbound != null && !inbound.IsEmpty; inbound = service.GetMessage())
            {
                Console.WriteLine("inbound " + inbound.MessageID + " from " + inbound.From + " at " + inbound.Date + ": " + inbound.Subject + " (" + inbound.Content.Length + " chars)");
                service.MoveNextMessage();
            }
            return 0;
        }
    }
}
