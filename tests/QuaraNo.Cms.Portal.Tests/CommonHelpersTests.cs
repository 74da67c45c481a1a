/*
 * Checks the shared helpers through their public surface. EncryptedKey tokens are made in one
 * service provider and read back in a second one built over the same key directory.
 * CacheControlService has to find and reset the registered caches, and KeyLock has to run one
 * action at a time per key while letting its holder in again. Images are resized and their types
 * detected, once with ImageSharp-made sources and once with the ImageMagick programs. Each test
 * that writes files makes its own GUID-named directory under the temp path and deletes it as its
 * last step, which a failing assertion skips.
 */
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms;
using QuaraNo.Cms.Common;
using QuaraNo.Common;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Encryption;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Formatting;
using QuaraNo.Common.ImageMagick;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.IO;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Common.Threading;
using QuaraNo.Common.Validation;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>
    /// The rules of the shared helpers: encrypted keys, cache control, locks and imaging.
    /// </summary>
    public class CommonHelpersTests
    {
        [Fact]
        public void EncryptedKey_survives_a_restart_and_rejects_tampering()
        {
            // A fresh directory per run; both providers below are pointed at it, so the second
            // provider decrypting what the first produced is what shows the key outlives its
            // provider.
            var keyDir = Path.Combine(Path.GetTempPath(), "common-keys-" + Guid.NewGuid().ToString("N"));
            // Declared outside the first using block so that the second provider, built after the
            // first is disposed, can read them.
            string token, secret;
            using (var sp = new ServiceCollection().AddLogging().AddEncryptedKey(keyDir).BuildServiceProvider())
            {
                var ek = sp.GetRequiredService<EncryptedKey>();
                token = ek.EncryptObject(new Pager { Page = 7, PageSize = 9 });
                secret = ek.Get("p@ss");
                // The range 2000..4999 shows that Int32's upper bound of 5000 is exclusive.
                Assert.InRange(sp.GetRequiredService<RandomHelper>().Int32(2000, 5000), 2000, 4999);
            }
            using (var sp = new ServiceCollection().AddLogging().AddEncryptedKey(keyDir).BuildServiceProvider())
            {
                var ek = sp.GetRequiredService<EncryptedKey>();
                Assert.Equal(9, ek.DecryptObject<Pager>(token).PageSize);
                // Get turns a plain string into a token that DecryptObject<string> turns back into
                // the same text.
                Assert.Equal("p@ss", ek.DecryptObject<string>(secret));
                // Changing the last three characters must make decryption return null, not throw
                // and not yield some other Pager.
                Assert.Null(ek.DecryptObject<Pager>(token.Substring(0, token.Length - 3) + "abc"));
                // Input that is not a token at all also yields null.
                Assert.Null(ek.DecryptObject<Pager>("###"));
                // Only letters, digits, '-' and '_' may appear, so a token needs no escaping in a
                // URL path or query.
                Assert.All(token, c => Assert.True(char.IsLetterOrDigit(c) || c == '-' || c == '_'));
            }
            Directory.Delete(keyDir, true);
        }

        [Fact]
        public void CacheControlService_resets_every_registered_cache()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            // Registers the collection itself as a service; the types asserted below are the
            // registrations whose implementation is an ICacheControl.
            services.AddSingleton<IServiceCollection>(services);
            services.AddSingleton<ICacheControlService, CacheControlService>();
            services.AddSingleton<CacheA>();
            services.AddSingleton<ICacheB, CacheB>();
            using var sp = services.BuildServiceProvider();
            var service = sp.GetRequiredService<ICacheControlService>();

            // ICacheB does not extend ICacheControl, yet it is listed because CacheB does: the
            // list holds service types in registration order, and ICacheControlService is not
            // among them.
            Assert.Equal(new[] { typeof(CacheA), typeof(ICacheB) }, service.GetCacheControlTypes());
            var a = sp.GetRequiredService<CacheA>();
            // One ForceUpdate on the service resets each cache once; singletons make the instance
            // checked the same one that was reset.
            service.ForceUpdate(sp);
            Assert.Equal(1, a.Resets);
            Assert.Equal(1, ((CacheB)sp.GetRequiredService<ICacheB>()).Resets);
        }

        [Fact]
        public void Lock_runs_one_at_a_time_per_key_and_is_reentrant()
        {
            var keyLock = new KeyLock<string, uint>();
            int inside = 0, max = 0;
            // Eight parallel actions share key 0; each raises inside, records the highest value
            // seen and holds for 10 ms so that any overlap would show.
            Parallel.For(0, 8, i => keyLock.LockedAction(0, c =>
            {
                var n = Interlocked.Increment(ref inside);
                max = Math.Max(max, n);
                Thread.Sleep(10);
                Interlocked.Decrement(ref inside);
            }));
            // A maximum of 1 means no two actions were inside at once.
            Assert.Equal(1, max);

            var reentered = false;
            // The inner DefaultWaitForLock on key 1 runs while the outer action still holds key 1;
            // reaching it shows the lock lets its holder in again.
            keyLock.LockedAction(1, c => keyLock.DefaultWaitForLock(1, c2 => reentered = true));
            Assert.True(reentered);
        }

        [Fact]
        public void Images_are_cropped_scaled_and_detected()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "common-img-" + Guid.NewGuid().ToString("N"))).FullName;
            var source = Path.Combine(dir, "src.jpg");
            // A blank 400×200 image saved under a .jpg name; ImageSharp picks the encoder from the
            // extension, so the source is a JPEG.
            using (var image = new SixLabors.ImageSharp.Image<Rgba32>(400, 200))
            {
                SixLabors.ImageSharp.ImageExtensions.Save(image, source);
            }
            var helper = new ImageConversionHelper();

            // Crop fills the 100×100 box exactly and cuts away part of the 2:1 source.
            var crop = helper.Resize(new FileInfo(source), new FileInfo(Path.Combine(dir, "crop.png")), ThumbnailScaling.Crop, 100, 100);
            Assert.Equal((100, 100), (crop.Width.Value, crop.Height.Value));
            // Scale keeps the 2:1 ratio inside the box: 400×200 times 0.25 gives 100×50.
            var scale = helper.Resize(new FileInfo(source), new FileInfo(Path.Combine(dir, "scale.png")), ThumbnailScaling.Scale, 100, 100);
            Assert.Equal((100, 50), (scale.Width.Value, scale.Height.Value));
            // A box larger than the source does not enlarge it, so 1000×1000 gives back the
            // original 400×200.
            var small = helper.Resize(new FileInfo(source), new FileInfo(Path.Combine(dir, "big.png")), ThumbnailScaling.Scale, 1000, 1000);
            Assert.Equal((400, 200), (small.Width.Value, small.Height.Value));

            var detection = new MimetypeDetectionHelper();
            var renamed = Path.Combine(dir, "photo.bin");
            File.Copy(source, renamed);
            // The copy's .bin name hides its type; when FileCommand is not available, the name
            // photo.jpg is passed as the second argument, otherwise null.
            var type = detection.Detect(new FileInfo(renamed), detection.FileCommand.Available ? null : "photo.jpg");
            // Same checks identity, so detection has to hand back the shared Image.Jpeg object.
            Assert.Same(QuaraNo.Common.Mimetypes.Image.Jpeg, type);
            Assert.True(QuaraNo.Common.Mimetypes.Image.List.Contains(type) && type.HasTagHandler);
            // The tag handler reads the 200-pixel height back from the file; if another tag type
            // comes back, the as-cast gives null and the check fails.
            Assert.Equal(200, (type.GetImageProperties(new FileInfo(source)) as QuaraNo.Common.Mimetypes.Tags.ImageTags)?.Height);
            // Text.Xml converts to the bare MIME type string, which a charset suffix is appended
            // to.
            Assert.Equal("text/xml; charset=utf-8", (string)Text.Xml + "; charset=utf-8");
            Assert.Equal(".png", detection.Extension(QuaraNo.Common.Mimetypes.Image.Png));

            Directory.Delete(dir, true);
        }

        [Fact]
        public void ImageMagick_crops_and_scales_with_its_own_programs()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "common-magick-" + Guid.NewGuid().ToString("N"))).FullName;
            var source = Path.Combine(dir, "src.jpg");
            using (var image = new SixLabors.ImageSharp.Image<Rgba32>(400, 200))
            {
                SixLabors.ImageSharp.ImageExtensions.Save(image, source);
            }
            // Debian's imagemagick; the convert first on PATH may be another program.
            var helper = new ImageMagickHelper(new CmsSettingsHelper { ImageMagickPath = "/usr/bin" });
            // Fails rather than skips when the programs are not in /usr/bin, so this test needs
            // ImageMagick on the machine.
            Assert.True(helper.Available, "ImageMagick is not installed in /usr/bin");

            helper.Resize(new FileInfo(source), new FileInfo(Path.Combine(dir, "crop.png")), ThumbnailScaling.Crop, 100, 100);
            // The crop's return value is not used; the written file is measured with ImageSharp's
            // Identify, which reads the size without decoding pixels.
            var crop = SixLabors.ImageSharp.Image.Identify(Path.Combine(dir, "crop.png"));
            Assert.Equal((100, 100), (crop.Width, crop.Height));
            var scale = helper.Resize(new FileInfo(source), new FileInfo(Path.Combine(dir, "scale.png")), ThumbnailScaling.Scale, 100, 100);
            Assert.Equal((100, 50), (scale.Width.Value, scale.Height.Value));
            // Plain text under a .png name: CanRead has to reject it by its content, not by its
            // extension.
            File.WriteAllText(Path.Combine(dir, "text.png"), "no image");
            Assert.False(helper.CanRead(new FileInfo(Path.Combine(dir, "text.png"))));

            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Minimal iPagerModel, used only as an object to encrypt and decrypt.
        /// </summary>
        private class Pager : iPagerModel
        {
            public int Page { get; set; }
            public int PageSize { get; set; }
        }

        /// <summary>
        /// Counts its ForceUpdate calls; it is registered under its own type.
        /// </summary>
        private class CacheA : ICacheControl
        {
            public int Resets;
            public void ForceUpdate() => Resets++;
        }

        /// <summary>
        /// A service type without ICacheControl; its implementation CacheB is what makes it a
        /// cache.
        /// </summary>
        private interface ICacheB
        {
        }

        private class CacheB : ICacheB, ICacheControl
        {
            public int Resets;
            public void ForceUpdate() => Resets++;
        }
    }
}
