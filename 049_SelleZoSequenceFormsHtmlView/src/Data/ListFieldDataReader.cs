/*
 * Base class for readers that step through list rows and render field values as strings in one
 * fixed culture. Subclasses implement Read to advance and GetValue to fetch a value by expression,
 * and they can use FormatValue for raw objects. Both explicit disposal and the finalizer route to
 * the virtual Dispose(bool).
 */
namespace SelleZo.Sequence.Forms.HtmlView.Data
{
	using System;
	using System.Globalization;
	using System.ComponentModel;

	internal abstract class ListFieldDataReader: IDisposable
	{
		private CultureInfo culture;

		#region Abstract Members

		internal abstract bool Read();
		internal abstract string GetValue( string expression );
		#endregion

		#region Construction
		protected ListFieldDataReader( CultureInfo culture ) 
		{
			this.culture = culture;
		}

		~ListFieldDataReader( ) 
		{
			this.Dispose( false );
		}


		#endregion

		#region Common properties & methods

		protected CultureInfo Culture 
		{
			get 
			{
				return this.culture;
			}
		}

		protected string FormatValue( object value )
		{
			// Null yields an empty string. Strings pass through unchanged, so no culture
			// formatting applies to them.
			if ( value == null )
			{
				return "";
			}
			if ( value is string )
			{
				return( ( string ) value );
			}

			if ( value is IConvertible )
			{
				return ( ( IConvertible ) value ).ToString( this.culture );
			}

			// This is reached only for types that are not IConvertible. It falls back to plain
			// ToString when no converter can produce a string.
			TypeConverter converter = TypeDescriptor.GetConverter( value.GetType( ) );
			if ( converter != null && converter.CanConvertTo( typeof( string ) ) )
			{
				return converter.ConvertToString( null, this.culture, value );
			}
			return value.ToString();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Overrides receive true from IDisposable.Dispose and false from the finalizer.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
		}

		void IDisposable.Dispose( )
		{
			this.Dispose( true );

			// Take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize( this );
		}

		#endregion
	}
}
