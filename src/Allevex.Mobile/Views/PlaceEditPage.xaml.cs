/*
 * Edits a place on a map: the escaped query value sets the view model's place id, appearing
 * recenters the map through a view-model callback, and saving passes the visible region.
 */
using System;
using System.ComponentModel;
using Allevex.Mobile.Controls;
using Allevex.Mobile.i18n;
using Allevex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Views {
	
	[DesignTimeVisible ( false )]
	[QueryProperty ( nameof ( PlaceId ), "placeId" )]
	public partial class PlaceEditPage : ContentPage {
		private readonly PlaceEditViewModel _viewModel;
		
		public PlaceEditPage () {
			InitializeComponent ();
			// Stops layout changes from moving the map back to its last region.
			map.MoveToLastRegionOnLayoutChange = false;
			// If the XAML binding context is not this view model, _viewModel stays null and
			// PlaceId ignores incoming values.
			if ( BindingContext is PlaceEditViewModel viewModel ) {
				_viewModel = viewModel;
			}
		}
		
		protected override void OnAppearing () {
			base.OnAppearing ();
			// InitialZoom is used as the radius in meters.
			_viewModel.OnAppearing ( () => { map.MoveToRegion ( MapSpan.FromCenterAndRadius ( _viewModel.InitialPosition, Distance.FromMeters ( _viewModel.InitialZoom ) ) ); } );
		}
		
		public string PlaceId {
			set {
				if ( _viewModel == null ) {
					return;
				}
				
				string decodedId = Uri.UnescapeDataString ( value );
				// Guid.Parse throws on a value that is not a GUID.
				_viewModel.PlaceId = Guid.Parse ( decodedId );
			}
		}

		private async void Save_Clicked ( object sender, EventArgs e ) {
			// VisibleRegion stays null until the map has shown a region, so save is skipped before
			// then.
			if ( map.VisibleRegion == null ) {
				return;
			}

			await _viewModel.SavePlace ( map.VisibleRegion.Center, map.VisibleRegion.Radius.Meters );
		}
	}

}
