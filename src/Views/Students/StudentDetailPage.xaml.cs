/*
 * Shows one student's details with a list of that student's assessments, whose rows are built in
 * code, and passes a tapped row's assessment to the view model's OpenAssessment command. The
 * constructor builds a StudentDetailPageVM with the page's Navigation, makes it the binding
 * context and stores the student and class passed in. Each time the page appears it resets a
 * counter, loads the student and then awaits the assessment load. Each row shows an icon, a "class
 * - assessment" label, a colored status label, an arrow and a thin separator line, all bound to
 * fields of the row's item.
 */
using System;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.Students;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentDetailPage : ContentPageBase
    {
        #region Private Members  

        /// <summary>
        /// Created once in the constructor, then shared by the bindings, the lifecycle method and
        /// the tap handler.
        /// </summary>
        StudentDetailPageVM StudentVM;
        #endregion

        #region Constructor  
        public StudentDetailPage(GetStudentByClassId studentDetail,ClassModel classDetail)
        {
            InitializeComponent();
            // Hands the content defined in XAML to the base page's PageContent property.
            PageContent = MyContent;
            // The rows come from LoadDataTemplate, not from XAML, so changes to a row's layout
            // belong in that method.
            LvAssessments.ItemTemplate = LoadDataTemplate();
            StudentVM = new StudentDetailPageVM(Navigation);
            BindingContext = StudentVM;
            // Student and class are set in the constructor, so the view model already holds them
            // when OnAppearing calls into it.
            StudentVM.StudentDetail = studentDetail;
            StudentVM.ClassDetail = classDetail;
        }
        #endregion

        #region Page Life Cycle Method  
        /// <summary>
        /// Runs on every appearance, including a return from an opened assessment, so the count and
        /// the data are refreshed each time rather than only once.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Intialize Count
            StudentVM.StudentDetailPageCount = 0;
            // GetStudent is called without await; only the assessment load below is awaited.
            StudentVM.GetStudent();
            await StudentVM.GetAllStudentAssessmentDetail();
        }
        #endregion

        #region Tap Events
        /// <summary>
        /// Attached to the tap gesture of every row grid, so the sender is a row grid and its
        /// BindingContext is the list item that row shows.
        /// </summary>
        private void ClassAssessment_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If the item is not a StudentAssessment, the as cast yields null and the guard
                // below returns without running the command.
                StudentAssessment selectedClassAssessment = (sender as Grid).BindingContext as StudentAssessment;
                if (selectedClassAssessment == null)
                    return;

                StudentVM.OpenAssessment.Execute(selectedClassAssessment);
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and not rethrown, so a failing tap leaves the
                // page running.
                Crashes.TrackError(ex);
            }

        }

        #endregion

        /// <summary>
        /// The factory runs once per created cell, and each cell gets its own TapGestureRecognizer
        /// wired to the same handler.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                TapGestureRecognizer evTap = new TapGestureRecognizer();
                evTap.Tapped += ClassAssessment_Tapped;
                // Three columns: 45 for the icon, the remaining width for the text and 40 for the
                // arrow. The 55-high row holds the content and the 0.5-high row is the separator
                // line.
                Grid evGridItem = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 2,
                    ColumnSpacing = 10,
                    RowDefinitions = {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("55")},
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.5")}
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("45")},
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")},
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40")}}
                };


                //Icon Image
                Image imgAssessmentIcon = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Source = ImageSource.FromFile("assessmenticon.png"),
                };
                Grid.SetRow(imgAssessmentIcon, 0);
                Grid.SetColumn(imgAssessmentIcon, 0);



                //Arrow Image
                Image imgNextArrow = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Source = ImageSource.FromFile("nextarrowicon.png"),
                };
                Grid.SetRow(imgNextArrow, 0);
                Grid.SetColumn(imgNextArrow, 2);

                //Class/Assessment
                Grid grdClassAssessSetMonth = new Grid
                {
                    RowSpacing=0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")},
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")}
                    }

                };
                // Fills the middle star column and stacks the two labels in auto-sized rows.
                Grid.SetRow(grdClassAssessSetMonth, 0);
                Grid.SetColumn(grdClassAssessSetMonth, 1);

                /*START - CLASS - ASSESSMENTTYPE*/
                Span spanClassName = new Span { TextColor = (Color)Application.Current.Resources["AppLightBlueColor"] };
                // Binding paths are matched by name against the row item, so "className" and
                // "assessmentName" must match its property names exactly, including case.
                spanClassName.SetBinding(Span.TextProperty, new Binding("className"));
                Span spanAssessmentName = new Span { TextColor = (Color)Application.Current.Resources["AppLightBlueColor"] };
                spanAssessmentName.SetBinding(Span.TextProperty, new Binding("assessmentName"));
                // Joins the two bound spans with a fixed " - " span, so a row reads as, for
                // example, "Math - Quiz 1" in the app's light blue.
                Label lblSetClassAssess = new Label
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    FormattedText = (
                                        new FormattedString
                                        {
                                            Spans = {spanClassName,
                                            new Span{Text= " - " , TextColor = (Color)Application.Current.Resources["AppLightBlueColor"] },
                                            spanAssessmentName
                                            }
                                        }
                                    ),
                };
                /*END - CLASS - ASSESSMENTTYPE*/
                grdClassAssessSetMonth.Children.Add(lblSetClassAssess);
                

                /*START - STATUS */
                Label lblAssessmentStatus = new Label
                {
                    Margin = new Thickness(0,0,0,0).Top,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                // Puts the status label in the inner grid's second row; the class/assessment label
                // keeps the default row 0.
                Grid.SetRow(lblAssessmentStatus, 1);

                // The text and its color both come from the item, so the item decides the status
                // wording and color.
                lblAssessmentStatus.SetBinding(Label.TextProperty, new Binding("StatusText"));
                lblAssessmentStatus.SetBinding(Label.TextColorProperty, new Binding("StatusTextColor"));
                /*END - STATUS */
                grdClassAssessSetMonth.Children.Add(lblAssessmentStatus);


                //LINE
                Grid grdLine = new Grid
                {
                    BackgroundColor =(Color)Application.Current.Resources["AppLightGrayColor"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // The separator has no content and is drawn only by its gray background in the
                // 0.5-high row.
                Grid.SetRow(grdLine, 1);
                // Spanning all three columns makes the line run the full width of the row.
                Grid.SetColumnSpan(grdLine, 3);


                evGridItem.Children.Add(imgAssessmentIcon);
                evGridItem.Children.Add(imgNextArrow);
                evGridItem.Children.Add(grdClassAssessSetMonth);
                
                evGridItem.Children.Add(grdLine);

                // A ViewCell is needed to put a custom view in a ListView row.
                ViewCell EvcItem = new ViewCell();
                EvcItem.View = evGridItem;
                // The gesture sits on the grid rather than the cell, which is why the handler
                // casts its sender to Grid.
                evGridItem.GestureRecognizers.Add(evTap);

                return EvcItem;
            });
        }

    }
}
