/*
 * Writes ID3v2.3 metadata (title, artist, date/year, label, remixer, genre and an optional
 * front-cover picture) into an audio file, and separately checks whether a path loads through
 * TagLib with no corruption reasons. PrepareAndTagFile is the entry point: it picks a MIME type
 * from the cover-art file extension, calls TagFile, then deletes the cover-art file once tagging
 * has succeeded. TagFile sets static TagLib ID3v2 defaults before it builds any frames, so those
 * settings stay in force for every later ID3v2 operation in the process.
 * TransformCovertArtPathToLargerImage only rewrites cover-art URLs and is not called from the
 * tagging path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using TagLib;
using TagLib.Id3v2;
using APICommon.Common;

namespace Core {
	public class Tagging {
		protected static readonly ILog logWriter = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


		/// <summary>
		/// Returns false for a missing file, a load exception or a non-empty list of corruption
		/// reasons, and true otherwise; the finally block disposes the loaded file on every path.
		/// </summary>
		internal static bool FileIsValidMp3(string path) {
            if (!System.IO.File.Exists(path)) {
                return false;
            }

            TagLib.File tagFile = null;
            try {
                tagFile = TagLib.File.Create(path);
				if (tagFile.CorruptionReasons != null) {
					IEnumerator<string> enumer = tagFile.CorruptionReasons.GetEnumerator();
					string corrupts = string.Empty;
					// Joins the reasons with a trailing separator, so "a" and "b" give "a|b|"; an
					// empty sequence leaves the string empty and the file counts as valid.
					while(enumer.MoveNext()) {
						corrupts = corrupts + enumer.Current + '|';
					}
					if (!string.IsNullOrEmpty(corrupts)) {
						logWriter.Warn("MP3 file [" + path + "] has corruption reasons [" + corrupts + "], maybe it's not a valid .mp3 file?");
						return false;
					}
				}
			}
			catch(Exception ex) {
				logWriter.Warn("Failed loading file [" + path + "] into MP3 container, maybe it's not a valid .mp3 file?", ex);
				return false;
			}
			finally {
				if (tagFile != null) {
					tagFile.Dispose();
				}
			}

            return true;
        }


        /// <summary>
        /// A load failure is logged and rethrown wrapped in a new exception, and later failures are
        /// logged and rethrown unchanged, so the method returns true or throws.
        /// </summary>
        private static bool TagFile(string sFilepath, TrackTAGS oTagData) {
			logWriter.Debug("Tagging file [" + sFilepath + "]");

			// These are static settings, so they change how every ID3v2 tag in the process is
			// written, not just this file's.
			TagLib.Id3v2.Tag.DefaultVersion = 3;
			TagLib.Id3v2.Tag.ForceDefaultVersion = true;
			TagLib.Id3v2.Tag.DefaultEncoding = StringType.UTF16;
			TagLib.Id3v2.Tag.ForceDefaultEncoding = true;
			TagLib.Id3v2.Tag.UseNumericGenres = false;

			logWriter.Debug("Created generic settings");
			TagLib.File f;
			try {
				// Passing the AIFF MIME type makes TagLib open the file as AIFF whatever its
				// extension; ReadStyle.None skips reading the audio properties.
				f = TagLib.File.Create(sFilepath, "audio/x-aiff", ReadStyle.None);
			}
			catch(Exception ex) {
				logWriter.Error("Failed loading file [" + sFilepath + "] into Aiff container, maybe it's not a valid .aiff file? [" + ex + "]");
				throw new Exception("Failed loading file [" + sFilepath + "] into Aiff container, maybe it's not a valid .aiff file?", ex);
			}

			try {
				// Frames are collected in a separate tag and merged into the file's own tag
				// further down.
				TagLib.Id3v2.Tag t = new TagLib.Id3v2.Tag();

				/////// ID3v2
				TextInformationFrame title = new TextInformationFrame(new ByteVector("TIT2"), StringType.UTF8);
				title.Text = new string[] { oTagData.Title };
				t.AddFrame(title);
				logWriter.Debug("Added title frame [" + title.Text + "]");

				TextInformationFrame artist = new TextInformationFrame(new ByteVector("TPE1"), StringType.UTF8);
				artist.Text = new string[] { oTagData.Artist };
				t.AddFrame(artist);
				logWriter.Debug("Added artist frame [" + artist.Text + "]");

				TextInformationFrame date = new TextInformationFrame(new ByteVector("TDAT"), StringType.UTF16LE);
				date.TextEncoding = StringType.UTF16LE;
				date.Text = new string[] { oTagData.Year };
				t.AddFrame(date);
				logWriter.Debug("Added date frame [" + date.Text + "]");

				// TYER gets the same Year string as the TDAT frame above.
				TextInformationFrame year = new TextInformationFrame(new ByteVector("TYER"));
				year.Text = new string[] { oTagData.Year };
				t.AddFrame(year);
				logWriter.Debug("Added year frame [" + year.Text + "]");

				TextInformationFrame publishing = new TextInformationFrame(new ByteVector("TPUB"), StringType.UTF8);
				publishing.Text = new string[] { oTagData.Label };
				t.AddFrame(publishing);
				logWriter.Debug("Added publishing label frame [" + publishing.Text + "]");

				TextInformationFrame remixer = new TextInformationFrame(new ByteVector("TPE4"), StringType.UTF8);
				remixer.Text = new string[] { oTagData.Remixer };
				t.AddFrame(remixer);
				logWriter.Debug("Added remixed by frame [" + remixer.Text + "]");

				// With overwrite set to true, these frame values replace the matching values
				// already in the file's tag.
				t.CopyTo(f.Tag, true);
				logWriter.Debug("Copied frame to file object");

				f.Tag.Genres = new string[] { oTagData.Genre };
				logWriter.Debug("Added genres [" + f.Tag.Genres.Length + "]");
				if ((oTagData.CoverArt != null) && !oTagData.CoverArt.Equals("")) {
					logWriter.Debug("Tagging file with picture [" + oTagData.CoverArt + "] [" + oTagData.CoverArt_MIME + "]");
					// This constructor reads the image bytes from disk, so CoverArt must be a
					// local file path, not a URL.
					Picture pic = new Picture(oTagData.CoverArt);
					if (logWriter.IsDebugEnabled) logWriter.Debug("Loaded cover art Bytes[" + pic.Data.Count + "]");
					
					// apply extended data
					pic.Type = PictureType.FrontCover;
					pic.MimeType = oTagData.CoverArt_MIME;
					pic.Description = "FrontCover";
					logWriter.Debug("Set extended picture data Type[" + pic.Type + "] MimeType[" + pic.MimeType + "] Description[" + pic.Description + "]");

					f.Tag.Pictures = new IPicture[] { pic };
					logWriter.Debug("No of pictures registered [" + f.Tag.Pictures.Length + "]");
				} else {
					logWriter.Debug("No cover art to add");
				}

				f.Save();
				logWriter.Debug("Tags saved");

				return true;
			}
			catch(Exception ex) {
				logWriter.Error("Exception [" + ErrorHandler.ExtractExceptionInfo(ex, false) + "]");
				throw;
			}
		}

		/// <summary>
		/// Only strings containing "beatport.com" change: ".../24x24/a.jpg" becomes
		/// ".../212x212/a.jpg", and every other input comes back unchanged. A null argument throws
		/// on Contains.
		/// </summary>
		public static string TransformCovertArtPathToLargerImage(string coverArtPath) {
			if (coverArtPath.Contains("beatport.com")) {
				logWriter.Debug("Transforming [beatport.com] cover art [" + coverArtPath + "] to larger image");
				coverArtPath = coverArtPath.Replace("/24x24/", "/212x212/");
				logWriter.Debug("Transformed [" + coverArtPath + "]");
			}
			return coverArtPath;
		}

		public static bool PrepareAndTagFile(string pathToFile, TrackTAGS tagsToSet) {
			logWriter.Info("Tagging track [" + pathToFile + "]");
			// get MIME info, TagLib needs it to recognize as image
			if (tagsToSet.CoverArt != null && !tagsToSet.CoverArt.Equals("")) {
				// The comparison ignores case, so ".PNG" gives image/png; any other extension, or
				// none at all, keeps image/jpeg.
				string extension = Path.GetExtension(tagsToSet.CoverArt);
				tagsToSet.CoverArt_MIME = "image/jpeg"; // default
				if (extension.ToLower().Equals(".png")) {
					tagsToSet.CoverArt_MIME = "image/png";
				}
				logWriter.Debug("MIME type [" + tagsToSet.CoverArt_MIME + "]");
			}

			// try tagging the track
			try {
				// The boolean result is ignored; a failure surfaces as an exception, and the
				// cover-art file is then left in place.
				TagFile(pathToFile, tagsToSet);
			}
			catch(Exception) {
				throw;
			} 

			// clean
			if (tagsToSet.CoverArt != null && !tagsToSet.CoverArt.Equals("")) {
				// Deleting only after a successful save is safe because the picture bytes were
				// already read; a failed delete returns false even though the tags were saved.
				if (System.IO.File.Exists(tagsToSet.CoverArt)) {
					try {
						System.IO.File.Delete(tagsToSet.CoverArt);
					}
					catch(Exception ex) {
						logWriter.Error("Failed deleting temp cover art file [" + ErrorHandler.ExtractExceptionInfo(ex, false) + "]");
						return false;
					}
				}
			}

			return true;
		}
	}
}
