/*
 * Treats the whole item view as a DiagramLayout and binds a DiagramCurveModel's x-axis title, left
 * y-axis and data series to it. Any failure while binding is written to the console, and the item
 * is left unbound.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model.Diagram;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class DiagramCurveViewHolder : MvxRecyclerViewHolder
    {
        public DiagramCurveViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            // RecyclerView never reuses this holder for another position, so each diagram keeps
            // the view and bindings it was first given.
            IsRecyclable = false;

            this.DelayBind(delegate
            {

                try
                {
                    // The cast requires the item view itself to be a DiagramLayout. If it is not,
                    // the exception is caught below and no binding is applied.
                    var diagram = (DiagramLayout)itemView;
                    var set = this.CreateBindingSet<DiagramCurveViewHolder, DiagramCurveModel>();
                    // The nested path XAxis.AxisTitle is bound.
                    set.Bind(diagram).For(x => x.XAxisTitle).To(vm => vm.XAxis.AxisTitle);
                    set.Bind(diagram).For(v => v.LeftAxis).To(vm => vm.YAxisLeft);
                    set.Bind(diagram).For(v => v.DataSeries).To(vm => vm.DataSeries);
                    set.Apply();
                }
                catch (Exception exception)
                {
                    Console.WriteLine("DiagramViewHolder " + exception);

                }
            });
        }
    }
}
