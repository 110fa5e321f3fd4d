using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;

namespace Velbedex.Core.ViewModels
{
    /// <summary>
    /// The question stream tab: five categories, each a server filter, loaded twenty per page.
    /// Built by MainViewModel through IocConstruct, so it gets no Init or Start and loads the first
    /// category on construction.
    /// </summary>
    public class QuestionsViewModel : MvxViewModel, INavigateBack
    {
        private const int PageSize = 20;

        private readonly IQuestionManager _questionManager;
        private readonly ILoggerService _logger;
        private int _selectedCategoryIndex;
        private int _page;
        private bool _isDataLoading;
        private bool _isRefreshing;
        private bool _isLoadingMore;
        private MvxObservableCollection<QuestionLocalModel> _questions = new MvxObservableCollection<QuestionLocalModel>();

        public QuestionsViewModel(IQuestionManager questionManager, ILoggerService logger)
        {
            _questionManager = questionManager;
            _logger = logger;

            RefreshCommand = new MvxAsyncCommand(async () =>
            {
                IsRefreshing = true;
                await LoadQuestions();
                IsRefreshing = false;
            });
            // The question page matches its Init parameters by name: questionId is the local id.
            QuestionClickCommand = new MvxCommand<QuestionLocalModel>(question =>
                ShowViewModel<QuestionViewModel>(new { questionId = question.LocalId, remoteId = question.RemoteId }));

            LoadQuestions();
        }

        /// <summary>
        /// The order matches the view's tabs. RequestString is the stream filter; empty means no
        /// filter.
        /// </summary>
        public List<QuestionCategoryModel> Categories { get; } = new List<QuestionCategoryModel>
        {
            new QuestionCategoryModel { CategoryName = LocalisationManager.GetString("streem_categoriesTabs_all"), RequestString = string.Empty, IsSelected = true },
            new QuestionCategoryModel { CategoryName = LocalisationManager.GetString("streem_categoriesTabs_followed"), RequestString = "following" },
            new QuestionCategoryModel { CategoryName = LocalisationManager.GetString("streem_categoriesTabs_myQuestions"), RequestString = "my-questions" },
            new QuestionCategoryModel { CategoryName = LocalisationManager.GetString("streem_categoriesTabs_trending"), RequestString = "trending" },
            new QuestionCategoryModel { CategoryName = LocalisationManager.GetString("streem_categoriesTabs_unsolved"), RequestString = "unsolved" }
        };

        public int SelectedCategoryIndex
        {
            get => _selectedCategoryIndex;
            set
            {
                if (!SetProperty(ref _selectedCategoryIndex, value))
                {
                    return;
                }

                for (var i = 0; i < Categories.Count; i++)
                {
                    Categories[i].IsSelected = i == value;
                }
                LoadQuestions();
            }
        }

        public QuestionCategoryModel SelectedCategory => Categories[SelectedCategoryIndex];

        public MvxObservableCollection<QuestionLocalModel> Questions
        {
            get => _questions;
            set => SetProperty(ref _questions, value);
        }

        public bool IsDataLoading
        {
            get => _isDataLoading;
            set => SetProperty(ref _isDataLoading, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            set => SetProperty(ref _isLoadingMore, value);
        }

        public IMvxCommand RefreshCommand { get; }

        public IMvxCommand QuestionClickCommand { get; }

        public object BackParameter { get; set; }

        /// <summary>
        /// The question page closes with BackParameter true when its question was deleted; the
        /// current category is then reloaded without it.
        /// </summary>
        public async void NavigateBack(object parameterValuesObject, bool needReloadData = false)
        {
            if (parameterValuesObject is bool isDeleted && isDeleted)
            {
                await LoadQuestions();
            }
        }

        /// <summary>
        /// Replaces the list with the first page of the selected category. A page that arrives
        /// after the category has changed is dropped.
        /// </summary>
        private async Task LoadQuestions()
        {
            var category = SelectedCategory;
            IsDataLoading = true;
            try
            {
                var questions = await _questionManager.GetQuestionsAsync(category.RequestString, 0, PageSize);
                if (category == SelectedCategory)
                {
                    _page = 0;
                    Questions = new MvxObservableCollection<QuestionLocalModel>(questions);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Loading questions");
            }
            finally
            {
                IsDataLoading = false;
            }
        }

        /// <summary>
        /// Appends the next page while fewer questions are shown than the server total for the
        /// filter. As for notifications, offset is a page index. Offline the manager returns every
        /// stored question whatever the page, so nothing is appended then.
        /// </summary>
        public async Task LoadMoreQuestions(string requestString)
        {
            if (IsDataLoading || IsLoadingMore || !CrossConnectivity.Current.IsConnected
                || !_questionManager.TotalQuestionsCountDictionary.TryGetValue(requestString, out var total)
                || Questions.Count >= total)
            {
                return;
            }

            IsLoadingMore = true;
            try
            {
                var questions = Questions;
                var nextPage = await _questionManager.GetQuestionsAsync(requestString, _page + 1, PageSize);
                // A reload replaced the list meanwhile, so this page belongs to the old one.
                if (questions != Questions)
                {
                    return;
                }

                _page++;
                foreach (var question in nextPage)
                {
                    questions.Add(question);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Loading more questions");
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }
}
