/*
 * WPF value converters for one-way bindings. Two of them turn a bool into a status image path, and
 * two turn a row's latest-version flag into background and foreground brushes. Each ConvertBack
 * throws NotSupportedException, so none of them can be used in a two-way binding.
 */
using System;
using System.Windows.Data;
using CDCS_Static;
using CDCS_Util;

namespace TorraLix
{
    public class VersionStatusToSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null or non-bool value throws on this cast; the error is exported and null is
                // returned, so no image is shown.
                bool useValue = (bool)value;
                if (useValue)
                    return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                else
                    return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_ERROR);
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
                return null;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class BoolToImgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unlike VersionStatusToSourceConverter, a null value returns null without an
                // error being exported.
                if (value == null)
                    return null;
                bool isAdd = (bool)value;
                if (isAdd)
                {
                    return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                }
                return CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_ERROR);
            }
            catch (System.Net.WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex));
                return null;
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DataGridRowBackGroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // true gives LightGray and false gives White. A failed cast is exported and falls
                // through to White.
                bool isLastVersion = (bool)value;
                return isLastVersion ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class DataGridRowForgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Expects values[0] to be a bool and values[1] a Color. true gives Black and false
                // gives a brush of the supplied color, so (false, Red) yields a red brush. Any
                // cast or index failure is exported and falls back to Black.
                bool isLastVersion = (bool)values[0];
                System.Windows.Media.Color color = (System.Windows.Media.Color)values[1];

                return isLastVersion ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black) : new System.Windows.Media.SolidColorBrush(color);
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
   
}
