/*
 * Calls the view layer's CSV localization provider and the date-time picker helper directly, with
 * no window open. The provider tests read the shipped string files through the culture passed in
 * and show its fallback, and the picker tests check the text filter, the key filter and the
 * clamped stepping against a minimum and a maximum.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Localization;
using Xunit;

namespace ValvoTec.Tests
{
    public class ViewHelpersTests
    {
        [Fact]
        public void CsvProvider_ReadsTheCultureFile_FallsBackToPortuguese_NullForUnknownKey()
        {
            var provider = new CSVLocalizationProvider();

            Assert.Equal("Todos os canais", provider.GetLocalizedObject("AllChannels", null, CultureInfo.GetCultureInfo("pt-BR")));
            // An en-US request returns the Portuguese text. This is the fallback the test name
            // refers to.
            Assert.Equal("Nenhum canal", provider.GetLocalizedObject("NoChannels", null, CultureInfo.GetCultureInfo("en-US")));
            // An unknown key yields null, not the key itself or an empty string.
            Assert.Null(provider.GetLocalizedObject("NoSuchKey", null, CultureInfo.GetCultureInfo("pt-BR")));
        }

        [Fact]
        public void CsvProvider_ReadsTheFileItIsPointedAt()
        {
            // FileName takes a relative path with no extension and replaces the whole key set that
            // is read.
            var provider = new CSVLocalizationProvider { FileName = Path.Combine("Localization", "Logs", "Strings") };

            // The es-UY request also comes back in Portuguese from the pointed-at file.
            Assert.Equal("Alarme falso", provider.GetLocalizedObject("FalseMessage", null, CultureInfo.GetCultureInfo("es-UY")));
            // AllChannels exists in the default file but not in this one, so after repointing it
            // is null.
            Assert.Null(provider.GetLocalizedObject("AllChannels", null, CultureInfo.GetCultureInfo("pt-BR")));
        }

        [Fact]
        public void DateTimePickerHelper_AcceptsDateAndTimeText_OnlyMovingKeys()
        {
            // Day-first and month-first dates both pass, as do 24-hour times and times with an
            // AM/PM suffix.
            Assert.True(DateTimePickerHelper.IsTextAllowed("13/12/2026 10:05:00"));
            Assert.True(DateTimePickerHelper.IsTextAllowed("12/13/2026 10:05 PM"));
            Assert.False(DateTimePickerHelper.IsTextAllowed("13/12/2026 x"));
            // Empty text is rejected, as is any stray letter such as the "x" above.
            Assert.False(DateTimePickerHelper.IsTextAllowed(""));
            // Only moving keys like Up are valid. Digit keys such as D5 are not.
            Assert.True(DateTimePickerHelper.IsValidKey(Key.Up));
            Assert.False(DateTimePickerHelper.IsValidKey(Key.D5));
        }

        [Fact]
        public void DateTimePickerHelper_StepsStayWithinMinAndMax()
        {
            var min = new DateTime(2026, 12, 13, 8, 0, 0);
            var max = new DateTime(2026, 12, 13, 18, 0, 0);

            // Stepping the hour keeps minutes and seconds: 08:00:30 becomes 09:00:30.
            Assert.Equal(new DateTime(2026, 12, 13, 9, 0, 30), DateTimePickerHelper.IncrementDecrementHour(new DateTime(2026, 12, 13, 8, 0, 30), min, max, true));
            // 17:59:30 plus one minute would be 18:00:30, past the 18:00 maximum, so the result is
            // clamped to max.
            Assert.Equal(max, DateTimePickerHelper.IncrementDecrementMinute(new DateTime(2026, 12, 13, 17, 59, 30), min, max, true));
            // Stepping a second down from the minimum stays at the minimum instead of going to
            // 07:59:59.
            Assert.Equal(min, DateTimePickerHelper.IncrementDecrementSecond(min, min, max, false));
        }
    }
}
