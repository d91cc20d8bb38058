/*
 * Bindable summary of cloud storage use: total and used space, per-category sizes for backups,
 * gallery, collection, app data and family data, bar lengths, visibilities and theme objects for
 * each space control. The five category setters also keep two things in step: a positive size adds
 * one to ShowCount, and a size of zero or less removes that category's key from
 * DicCapacityHorizontalValues. That removal dereferences the dictionary, so it must be assigned
 * before any category is set to zero or less.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.FamilyShare;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 云空间容量使用情况
    /// </summary>
    public class CapacityUsageModel : BindableBase
    {
        /// <summary>
        /// Raw counts held as longs; this class applies no unit conversion and no check that
        /// HasUsed stays within AllStorage.
        /// </summary>
        private long allStorage;
        public long AllStorage
        {
            get { return allStorage; }
            set { SetProperty(ref allStorage, value); }
        }

        private long hasUsed;
        public long HasUsed
        {
            get { return hasUsed; }
            set { SetProperty(ref hasUsed, value); }
        }

        /// <summary>
        /// Inside each category setter SetProperty stores the value first, then either ShowCount
        /// rises or the key is dropped, never both. Example: Backups = 10, Gallery = 0, AppData = 3
        /// raises ShowCount by two and removes "Gallery", leaving the "Backups" and "AppData" keys
        /// as they were.
        /// </summary>
        private long backups;
        public long Backups
        {
            get { return backups; }
            set
            {
                SetProperty(ref backups, value);
                if (value > 0)
                {
                    // Counted on every positive assignment, including a repeat of the same value,
                    // and these setters only ever add, so a reused instance keeps counting upward.
                    ShowCount += 1;
                    return;
                }
                // Dictionary.Remove on an absent key returns false without throwing, so repeated
                // zero values do nothing more; the literal key matches the property name.
                DicCapacityHorizontalValues.Remove("Backups");
            }
        }

        private long gallery;
        public long Gallery
        {
            get { return gallery; }
            set
            {
                SetProperty(ref gallery, value);
                if (value > 0)
                {
                    ShowCount += 1;
                    return;
                }
                DicCapacityHorizontalValues.Remove("Gallery");
            }
        }

        private long collection;
        public long Collection
        {
            get { return collection; }
            set
            {
                SetProperty(ref collection, value);
                if (value > 0)
                {
                    ShowCount += 1;
                    return;
                }
                DicCapacityHorizontalValues.Remove("Collection");
            }
        }

        private long appData;
        public long AppData
        {
            get { return appData; }
            set
            {
                SetProperty(ref appData, value);
                if (value > 0)
                {
                    ShowCount += 1;
                    return;
                }
                DicCapacityHorizontalValues.Remove("AppData");
            }
        }

        private long familyData;
        public long FamilyData
        {
            get { return familyData; }
            set
            {
                SetProperty(ref familyData, value);
                if (value > 0)
                {
                    ShowCount += 1;
                    return;
                }
                DicCapacityHorizontalValues.Remove("FamilyData");
            }
        }

        /// <summary>
        /// The Len values are doubles set from outside; nothing in this class derives them from the
        /// byte counts above.
        /// </summary>
        private double appDataLen;
        public double AppDataLen
        {
            get { return appDataLen; }
            set { SetProperty(ref appDataLen, value); }
        }

        private double collectionLen;
        public double CollectionLen
        {
            get { return collectionLen; }
            set { SetProperty(ref collectionLen, value); }
        }

        private double galleryLen;
        public double GalleryLen
        {
            get { return galleryLen; }
            set { SetProperty(ref galleryLen, value); }
        }

        private double backupsLen;
        public double BackupsLen
        {
            get { return backupsLen; }
            set { SetProperty(ref backupsLen, value); }
        }

        private double familyLen;
        public double FamilyLen
        {
            get { return familyLen; }
            set { SetProperty(ref familyLen, value); }
        }

        private int galleryStatus;
        public int GalleryStatus
        {
            get { return galleryStatus; }
            set { SetProperty(ref galleryStatus, value); }
        }

        private Visibility fullStatus = Visibility.Collapsed;
        public Visibility FullStatus
        {
            get { return fullStatus; }
            set { SetProperty(ref fullStatus, value); }
        }

        private Visibility visibility = Visibility.Collapsed;
        public Visibility Visibility
        {
            get { return visibility; }
            set { SetProperty(ref visibility, value); }
        }

        /// <summary>
        /// Left at default(Visibility), which is Visible, unlike most visibility fields here, which
        /// start Collapsed.
        /// </summary>
        private Visibility _showLoading;
        public Visibility ShowLoading
        {
            get { return _showLoading; }
            set { SetProperty(ref _showLoading, value); }
        }

        private int _showCount;
        public int ShowCount
        {
            get { return _showCount; }
            set { SetProperty(ref _showCount, value); }
        }

        /// <summary>
        /// Holds default(GridLength) until assigned; no value is computed in this class.
        /// </summary>
        private GridLength emptyLenStar;
        public GridLength EmptyLenStar
        {
            get { return emptyLenStar; }
            set { SetProperty(ref emptyLenStar, value); }
        }

        private Visibility _appDataLenVisibility = Visibility.Collapsed;
        public Visibility AppDataLenVisibility
        {
            get { return _appDataLenVisibility; }
            set { SetProperty(ref _appDataLenVisibility, value); }
        }

        /// <summary>
        /// Replacing the dictionary goes through SetProperty, but removals made by the category
        /// setters change it in place without a notification for this property.
        /// </summary>
        private Dictionary<string, int> _dicCapacityHorizontalValues;
        public Dictionary<string, int> DicCapacityHorizontalValues
        {
            get { return _dicCapacityHorizontalValues; }
            set { SetProperty(ref _dicCapacityHorizontalValues, value); }
        }

        /// <summary>
        /// The five SpaceControlTheme objects are replaced whole through SetProperty; changes
        /// inside one are not announced by this class.
        /// </summary>
        private SpaceControlTheme _backUp;
        public SpaceControlTheme BackUp
        {
            get { return _backUp; }
            set { SetProperty(ref _backUp, value); }
        }

        private SpaceControlTheme _drive;
        public SpaceControlTheme Drive
        {
            get { return _drive; }
            set { SetProperty(ref _drive, value); }
        }

        private SpaceControlTheme _photos;
        public SpaceControlTheme Photos
        {
            get { return _photos; }
            set { SetProperty(ref _photos, value); }
        }

        private SpaceControlTheme _other;
        public SpaceControlTheme Other
        {
            get { return _other; }
            set { SetProperty(ref _other, value); }
        }

        private SpaceControlTheme _family;
        public SpaceControlTheme Family
        {
            get { return _family; }
            set { SetProperty(ref _family, value); }
        }
    }
}
