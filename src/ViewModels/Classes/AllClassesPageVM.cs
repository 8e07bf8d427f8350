/*
 * Drives the list of all classes. It loads them from the server, sizes the list from the row
 * count, opens a class's detail page on selection, deletes a class from its row and opens the
 * add-class page. GetAllClassDetail also copies the loaded list into Constants.GetAllClassList,
 * which CreateMyExamPageVM reads to preselect a class. AllClassPageCount guards OnAddAsync: the
 * first add raises it, and within this class only GetAllClassDetail sets it back to 0.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Services;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Classes
{
    public class AllClassesPageVM : BaseViewModel
    {
        #region - Variable -
        private ClassModel _selectedItem;
        /// <summary>
        /// Any value other than 0 makes OnAddAsync do nothing.
        /// </summary>
        public int AllClassPageCount = 0;
        private ObservableCollection<ClassModel> _classList;
        #endregion

        #region - Constructor -
        /// <summary>
        /// The base constructor gets null, so Navigation holds the page's navigation only from the
        /// next line on.
        /// </summary>
        public AllClassesPageVM(INavigation nav) : base(null)
        {
            Navigation = nav;

            AddCommand = new Command(OnAddAsync);
            SelectionChangedcommand = new Command(OnSelectionChanged);
            DeleteClassCommand = new Command<ClassModel>(DeleteClassAction);

        }

        #endregion

        #region - Property -
        /// <summary>
        /// get or set  the login command
        /// </summary>
        public Command LoginCommand { get; set; }

        /// <summary>
        /// get or set the add Command
        /// </summary>
        public Command AddCommand { get; set; }

        /// <summary>
        /// get or set the selection changed command
        /// </summary>
        public Command SelectionChangedcommand { get; set; }

      
        public Command DeleteClassCommand { get; private set; }
        /// <summary>
        /// get or set the selected Item
        /// </summary>
        public ClassModel SelectedItem
        {
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }

            get { return _selectedItem; }
        }

        public ObservableCollection<ClassModel> ClassList
        {
            get
            {
                return _classList;
            }

            set
            {
                if (_classList != value)
                {
                    _classList = value;
                    // ListHeight is derived from ClassList, so its change is raised together with
                    // the new list.
                    OnPropertyChanged("ListHeight");
                    OnPropertyChanged("ClassList");
                }
            }
        }

        public int ListHeight
        {
            // Count times 61, or 0 when the list is null; for example, 3 classes give 183.
            get { return (ClassList?.Count ?? 0) * 61; }
        }
        #endregion

        #region - Method -

        private void OnSelectionChanged()
        {
            // Pushes the detail page for whatever SelectedItem holds when the command runs; the
            // push is not awaited.
            Navigation.PushAsync(new ClassDetailPage(SelectedItem));
        }

        /// <summary>
        /// perform add class
        /// </summary>
        public async void OnAddAsync()
        {
            if (AllClassPageCount == 0)
            {
                Analytics.TrackEvent("Adding class");
                AllClassPageCount += 1;
                // The new class gets a client-made GUID id and false. ClassDetailPageVM's edit
                // path passes an existing class with true.
                await Navigation.PushAsync(new AddNewClasses(new ClassModel { id = string.Format("{0}", Guid.NewGuid()), }, false));
            }
        }

        /// <summary>
        /// Get the All Class Detail
        /// </summary>
        public async Task GetAllClassDetail()
        {
            try
            {
                // Resets the add guard on every load, so OnAddAsync works again after each call
                // here.
                AllClassPageCount = 0;
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {

                    // This return is inside try, so finally still hides the loading overlay.
                    if (_businessCode == null) return;

                    var getAllClass = await _businessCode.GetAllClassesApi();

                    foreach (var data in getAllClass.data)
                    {
                        // Null student counts are set to 0 before binding. A null data list throws
                        // here and lands in the catch.
                        if (data.numberOfStudent == null)
                            data.numberOfStudent = 0;
                    }

                    ClassList = new ObservableCollection<ClassModel>(getAllClass.data);
                    // Constants gets a separate collection, so later removals from ClassList by
                    // DeleteClassAction do not change it.
                    Constants.GetAllClassList = new ObservableCollection<ClassModel>(ClassList);
                    UserDialog.HideLoading();

                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "get all classes detail" } });
                UserDialogs.Instance.Loading().Hide();
                // Any failure, whether network or data, shows "No class found" and leaves
                // ClassList as it was.
                await UserDialogs.Instance.AlertAsync("No class found", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        private async void DeleteClassAction(ClassModel classModel)
        {
            try
            {
                // The row is removed only after the server call succeeds; if it throws, the list
                // is unchanged and an alert is shown.
                await _businessCode.DeleteClassesApi(null, classModel.id);
                ClassList.Remove(classModel);
                // Removing from the collection bypasses the ClassList setter, so ListHeight must
                // be raised here by hand or the list keeps its old height.
                OnPropertyChanged("ListHeight");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"id", classModel?.id},
                    {"name", classModel?.name}
                });
                await UserDialogs.Instance.AlertAsync("Unable to delete class", "Alert", "DISMISS");
            }
        }
        #endregion
    }
}
