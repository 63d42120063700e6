/*
 * Loads a drawable from a file's path. When the file is null, it returns the converter parameter
 * if that is a Drawable, and null otherwise.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using MvvmCross.Converters;
using PCLStorage;

namespace selmelia.Droid.Converter
{
	public class URIToImageConverter : MvxValueConverter<IFile,Drawable>
	{

		protected override Drawable Convert(IFile file, Type targetType, object parameter, CultureInfo culture)
		{
			var drawable = parameter as Drawable;

			if (file != null)
			{
				drawable = Drawable.CreateFromPath(file.Path);
			}
			return drawable;
		}
	}
}
