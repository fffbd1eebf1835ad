/*
 * Display model for one shared tree, filled from a DocumentInfo plus the owner's email. The home
 * person's name goes through PersonName, and the sex is stored as its string form. The picture
 * arrives as base64 text with an optional "base64:" prefix and is decoded into a BitmapImage. The
 * image is frozen after decoding so it becomes read-only and usable from other threads. The
 * parameterless constructor leaves every field at its default.
 */
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.TreeVault;
using FTM.Shared.ViewModels;
using MyFamily.Shared;
using System;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    public class TreeInfoViewModel : ViewModelBase
    {
        public string Name
        {
            get { return Get<string>(); }
            set { Set(value);}
        }
        public string Owner
        {
            get { return Get<string>(); }
            set { Set(value);}
        }

        public string OwnerEmail
        {
            get { return Get<string>(); }
            set { Set(value);}
        }

        public string HomePerson
        {
            get { return Get<string>(); }
            set { Set(value);}
        }
        public string HomePersonSex
        {
            get { return Get<string>(); }
            set { Set(value);}
        }
        public int PeopleCount
        {
            get { return Get<int>(); }
            set { Set(value);}
        }
        public DateTime Created { get; private set; }
        public DateTime Modified { get; private set; }

        public BitmapImage HomePersonPicture { get; private set; }

        public TreeInfoViewModel() { }

        public TreeInfoViewModel(string ownerEmail, DocumentInfo document)
        {
            Name = document.DocName;
            OwnerEmail = ownerEmail;
            HomePerson = new PersonName(document.HomePerson).ToString();
            HomePersonSex = document.HomePersonSex.ToString();
            PeopleCount = document.PersonsCount;
            Created = document.CreateDate;
            Modified = document.ModifyDate;

            HomePersonPicture = ConvertBase64ToBitmapImage(document.HomePersonPicture);
            // Null-conditional because an empty or whitespace picture string yields no image.
            HomePersonPicture?.Freeze();
        }

        protected BitmapImage ConvertBase64ToBitmapImage(string picture)
        {
            if (string.IsNullOrWhiteSpace(picture)) return null;
            if (picture.StartsWith("base64:", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the 7 characters of the "base64:" prefix; the prefix match ignores case.
                picture = picture.Substring(7);
            }
            
            // Text that is not valid base64 makes Convert.FromBase64String throw, and the
            // exception reaches the constructor's caller.
            return ImageUtils.BitmapImageFromBytes(Convert.FromBase64String(picture));
        }
    }

}
