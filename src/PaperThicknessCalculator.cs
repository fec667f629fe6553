/*
 * Estimates paper thickness and sheet count for one tray from pairs of stack-height readings and
 * separation counts. Each reading goes through calculate, which keeps a ten-slot window of
 * samples. When the window is full, calculate fits a line of height against separations and uses
 * its negated slope as the thickness, or it uses the catalog value when the tray is not yet
 * accurate enough. After each full window, the sampling step doubles through 1, 2, 4 and 8
 * readings, so later fits span more sheets. Thickness and stack height feed publishNrOfSheets,
 * which writes both onto the tray's amount.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    //This class takes care of all thickness calculations for its tray.
    public class PaperThicknessCalculator
    {
        //changing s_aSampleRange may cause problems in the calculateThickness() method in this class
        static List<int> s_aSampleRange = new List<int> { 10, 20, 40, 80 };

        /// <summary>
        /// The sample window always holds this many slots.
        /// </summary>
        public const int s_WindowSize = 10;
        /// <summary>
        /// Thickness in use until the catalog or a fit supplies another; also forced for tray 91
        /// when its stack height is negative.
        /// </summary>
        public const int DefaultThickness = 102;

        /// <summary>
        /// Stack heights per window slot, paired by index with the separation counts below; both
        /// lists always hold s_WindowSize entries.
        /// </summary>
        private List<int> mHeightArray = new List<int>();
        private List<int> mSeparationsArray = new List<int>();

        /// <summary>
        /// Counts every reading since the last reset, stored or not; it can reach the current
        /// sample range, e.g. 20 at range index 1.
        /// </summary>
        private int mSampleCount = 0;
        /// <summary>
        /// Index into s_aSampleRange from 0 to s_MaxSampleRangeIndex; shiftWindow raises it, and a
        /// zero reading resets it to 0.
        /// </summary>
        private int mSampleRangeIndex = 0;
        private int mCurrentIndex = 0;
        /// <summary>
        /// Only every mOnesToUse-th reading is stored: the range divided by the window size, giving
        /// 1, 2, 4 or 8.
        /// </summary>
        private int mOnesToUse = 1;
        private int mCalculatedHeight = 0;
        private int mCalculatedThickness = DefaultThickness;
        private int mStackHeight = 0;
        /// <summary>
        /// Stack height extrapolated to zero separations; the current height is this value minus
        /// thickness times separations.
        /// </summary>
        private double mCalculatedHeightAt0Separations = 0;

        private const int s_MaxSampleRangeIndex = 3;
        private const int s_HundredPercent = 100;

        private TrayInfo mTray;

        /// <summary>
        /// Zero-fills both windows, then takes the starting thickness from the catalog, so
        /// State.get.McatClient must already be set.
        /// </summary>
        public PaperThicknessCalculator(TrayInfo tray)
        {
            for (int i = 0; i < s_WindowSize; ++i)
            {
                mHeightArray.Add(0);
                mSeparationsArray.Add(0);
            }
            mTray = tray;
            AssignedMediaChanged();
        }

        /// <summary>
        /// UpdateThickness republishes the sheet count only if the catalog value differs from the
        /// current thickness.
        /// </summary>
        public void AssignedMediaChanged()
        {
            UpdateThickness(State.get.McatClient.GetThicknessFromCatalog(mTray.Tray.Media));
        }

        
        /// <summary>
        /// A non-negative height goes through calculate. A fresh fitted thickness is copied to
        /// every other tray with the same media, but only if the catalog knows that media. A
        /// negative height gives a fixed estimate for tray 91 only.
        /// </summary>
        public void HandleNewStackHeight(int percentage, int separations, int stackheight)
        {
            if (stackheight >= 0)
            {
                int? paperThickness = calculate(separations, stackheight);

                if (!paperThickness.HasValue)
                    return;

                if (State.get.McatClient.MediaKnownInCatalog(mTray.Tray.Media))
                {
                    foreach (var trayInfo in State.InnerData.trayInfoData.Values)
                    {
                        if (trayInfo.Id != mTray.Id && trayInfo.Tray.Media == mTray.Tray.Media)
                        {
                            trayInfo.UpdateThickness(paperThickness.Value);
                        }
                    }
                }
            }
            else if (mTray.Id == 91)
            {
                mTray.Amount.PaperThickness = DefaultThickness;
                // Scales linearly with the percentage: at 50 percent this gives 300 sheets and a
                // stack height of 30600.
                mTray.Amount.NumberOfSheets = 600 * percentage / s_HundredPercent;
                mStackHeight = 61200 * percentage / s_HundredPercent;
            }
        }

        /// <summary>
        /// Returns a thickness only when the window fills and the accuracy check passes; every
        /// other path returns null but may still publish a new height.
        /// </summary>
        private int? calculate(int unNrSeparations, int unStackHeightSample)
        {
            int? paperThickness = null;
            Dus.Trace2($"{mTray.Id}[separations={unNrSeparations}][stackheight={unStackHeightSample}]");
            // Zero separations or zero height restarts sampling at step 1. Only a zero-separation
            // reading is stored, in slot 0 and as the height at zero separations; in both cases
            // the raw height is published.
            if (unNrSeparations == 0 || unStackHeightSample == 0)
            {
                resetWindow();
                mSampleRangeIndex = 0;
                setOnesToUse();
                if (unNrSeparations == 0)
                {
                    mCalculatedHeightAt0Separations = unStackHeightSample;
                    useSample(unStackHeightSample, unNrSeparations);
                }
                updateHeight(unStackHeightSample);
            }
            else
            {
                // A reading with the same separation count as the last stored one adds nothing to
                // the slope, so it is not stored, but the height below is still updated.
                if (isSampleValid(unNrSeparations))
                {
                    useSample(unStackHeightSample, unNrSeparations);
                }
                else
                {
                    Dus.Trace2("Ignoring sample");
                }

                // The window is full when its last slot has just been written, e.g. after 10
                // readings at step 1 or 20 at step 2.
                if (s_WindowSize == (mCurrentIndex + 1))
                {
                    int trayAccuracy = determineAccuracy();
                    // If accurate enough, the fitted thickness goes to the catalog; otherwise the
                    // catalog thickness is used to extrapolate the height.
                    if (isTraySufficientlyAccurate(trayAccuracy))
                    {
                        mCalculatedThickness = calculateThickness();
                        paperThickness = mCalculatedThickness;
                        mCalculatedHeightAt0Separations = calculatedStackHeightAt0();
                        mCalculatedHeight = calculatedCurrentStackHeight(unNrSeparations);

                        State.get.McatClient.SetThicknessInCatalog(mTray.Tray.Media, mCalculatedThickness, trayAccuracy);
                        updateHeight(mCalculatedHeight);
                    }
                    else
                    {
                        mCalculatedThickness = State.get.McatClient.GetThicknessFromCatalog(mTray.Tray.Media);
                        mCalculatedHeightAt0Separations = calculatedStackHeightAt0();
                        mCalculatedHeight = calculatedCurrentStackHeight(unNrSeparations);

                        updateHeight(mCalculatedHeight);
                    }
                    shiftWindow();
                }
                else
                {
                    mCalculatedHeight = calculatedCurrentStackHeight(unNrSeparations);
                    updateHeight(mCalculatedHeight);
                }
            }

            // Checks the window invariants after every reading.
            Dus.Assert(mSampleCount <= s_aSampleRange[mSampleRangeIndex]);
            Dus.Assert(mSampleRangeIndex <= s_MaxSampleRangeIndex);
            Dus.Assert(mOnesToUse >= 1);
            Dus.Assert(mCurrentIndex >= 0);
            Dus.Assert(mCurrentIndex < s_WindowSize);
            Dus.Assert(mCalculatedThickness > 0);

            return paperThickness;
        }

        private void resetWindow()
        {
            mSampleCount = 0;
            mCurrentIndex = 0;
        }

        /// <summary>
        /// At the largest range, the window restarts empty and keeps step 8. Otherwise the step
        /// doubles and slots 1, 3, 5, 7 and 9 move to slots 0 to 4. For example, after 10 readings
        /// at step 1, readings 2, 4, ..., 10 are kept, and mCurrentIndex becomes 10/2-1 = 4.
        /// </summary>
        private void shiftWindow()
        {
            if (s_MaxSampleRangeIndex == mSampleRangeIndex)
            {
                resetWindow();
                return;
            }

            mSampleRangeIndex++;
            setOnesToUse();
            for (int i = 1; i <= s_WindowSize; ++i)
            {
                if ((i % 2) == 0)
                {
                    int newIndex = i / 2 - 1;
                    Dus.Assert(newIndex >= 0);
                    mHeightArray[newIndex] = mHeightArray[i - 1];
                    mSeparationsArray[newIndex] = mSeparationsArray[i - 1];
                }
                else
                {
                    //do not change mHeightArray and mSeparationsArray
                }
            }
            //i = s_WindowSize div 2
            setCurrentIndex();
        }

        private void setOnesToUse()
        {
            mOnesToUse = s_aSampleRange[mSampleRangeIndex] / s_WindowSize;
            Dus.Assert(mOnesToUse >= 1);
        }

        private void setCurrentIndex()
        {
            // Slot of the latest stored reading; for example, count 12 at step 2 gives slot 5.
            int index = (mSampleCount / mOnesToUse) - 1;
            Dus.Assert(index >= 0);
            mCurrentIndex = index;
        }

        private void useSample(int unStackHeightSample, int unNrSeparations)
        {
            mSampleCount++;
            Dus.Assert(mOnesToUse >= 1);
            if (0 == (mSampleCount % mOnesToUse))
            {
                setCurrentIndex();
                mHeightArray[mCurrentIndex] = unStackHeightSample;
                mSeparationsArray[mCurrentIndex] = unNrSeparations;
            }
            Dus.Assert(mSampleCount <= s_aSampleRange[mSampleRangeIndex]);
            Dus.Assert(mSampleRangeIndex <= s_MaxSampleRangeIndex);
            Dus.Assert(mOnesToUse >= 1);
            Dus.Assert(mCurrentIndex >= 0);
            Dus.Assert(mCurrentIndex < s_WindowSize);
            Dus.Assert(mCalculatedThickness > 0);
        }

        /// <summary>
        /// Least-squares slope of height over separations, negated because the stack shrinks as
        /// sheets separate. For example, separations 0 to 9 with heights 1000, 900, ..., 100 give
        /// slope -100 and thickness 100. The result is clamped to 10..1000 and rounded half up;
        /// equal separations give a zero denominator and keep the previous thickness.
        /// </summary>
        private int calculateThickness()
        {
            int newThickness = mCalculatedThickness;
            double sumSeparations = 0.0;
            double sumHeights = 0.0;
            double sumSeparationsSquared = 0.0;
            double sumOfProducts = 0.0;
            for (int i = 0; i < s_WindowSize; ++i)
            {
                double separations = mSeparationsArray[i];
                double height = mHeightArray[i];
                sumSeparations += separations;
                sumHeights += height;
                sumSeparationsSquared += (separations * separations);
                sumOfProducts += (separations * height);
            }
            double denominator = sumSeparationsSquared - ((sumSeparations * sumSeparations) / s_WindowSize);

            Dus.Assert(0.0 != denominator, "Apparently no separations took place in calculation window!");
            if (0.0 != denominator)
            {
                double unrounded = -(sumOfProducts - ((sumSeparations * sumHeights) / s_WindowSize)) / denominator;
                unrounded = Math.Min(1000.0, unrounded);
                unrounded = Math.Max(10.0, unrounded);
                newThickness = (int)Math.Floor(unrounded + 0.5);
            }
            Dus.Assert(newThickness > 0);

            return newThickness;
        }

        /// <summary>
        /// Mean height plus thickness times mean separations; in the example above this is 550 +
        /// 100 × 4.5 = 1000.
        /// </summary>
        private double calculatedStackHeightAt0()
        {
            double sumSeparations = 0.0;
            double sumHeights = 0.0;
            for (int i = 0; i < s_WindowSize; ++i)
            {
                sumSeparations += mSeparationsArray[i];
                sumHeights += mHeightArray[i];
            }
            return (sumHeights + (mCalculatedThickness * sumSeparations)) / s_WindowSize;
        }

        /// <summary>
        /// Clamped to 0..1000000 and rounded half up; for example, 1000 - 100 × 12 yields 0.
        /// </summary>
        private int calculatedCurrentStackHeight(int nrSeparations)
        {
            double unRounded = mCalculatedHeightAt0Separations - (mCalculatedThickness * nrSeparations);
            unRounded = Math.Min(1000000.0, unRounded);
            unRounded = Math.Max(0, unRounded);

            return (int)(unRounded + 0.5);
        }

        /// <summary>
        /// The current range as an integer percentage of the largest range: 12, 25, 50 or 100.
        /// </summary>
        private int determineAccuracy()
        {
            return (s_HundredPercent * s_aSampleRange[mSampleRangeIndex]) / s_aSampleRange[s_MaxSampleRangeIndex];
        }

        private bool isTraySufficientlyAccurate(int trayAccuracy)
        {
            int mediaAccuracy = State.get.McatClient.GetAccuracyFromCatalog(mTray.Tray.Media);
            return (trayAccuracy >= mediaAccuracy);
        }

        /// <summary>
        /// Accepts the first reading of a window; after that, it accepts only readings whose
        /// separation count differs from the last stored slot.
        /// </summary>
        private bool isSampleValid(int unNrSeparations)
        {
            if (mSampleCount == 0)
                return true;
            if (mSampleCount > 0 && unNrSeparations != mSeparationsArray[mCurrentIndex])
                return true;

            return false;
        }

        /// <summary>
        /// Publishes only on an actual change, and the new value must be positive.
        /// </summary>
        internal void UpdateThickness(int newThickness)
        {
            if (mCalculatedThickness != newThickness)
            {
                mCalculatedThickness = newThickness;
                Dus.Assert(mCalculatedThickness > 0);
                publishNrOfSheets();
            }
        }

        private void updateHeight(int unStackHeight)
        {
            if (mStackHeight != unStackHeight)
            {
                mStackHeight = unStackHeight;
                publishNrOfSheets();
            }
        }

        //pre: mCalculatedThickness > 0
        private void publishNrOfSheets()
        {
            Dus.Assert(mCalculatedThickness > 0);
            // Height over thickness, rounded half up and capped at the tray capacity; for example,
            // 30600 / 102 gives 300.
            int newAmount = (int)Math.Floor(mStackHeight / (double)mCalculatedThickness + 0.5);
            mTray.Amount.PaperThickness = mCalculatedThickness;
            mTray.Amount.NumberOfSheets = Math.Min(mTray.MaxCapacity, newAmount);
        }
    }
}
