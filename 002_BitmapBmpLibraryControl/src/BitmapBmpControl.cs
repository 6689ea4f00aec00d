/*
 * Returns a stored picture for each BitmapLibrary identifier by reading the Image property of a
 * member of this UserControl, so callers get every button, slider, pointer, logo and wait image
 * through one GetImage call instead of reaching into the members themselves. The lookup is a
 * single switch with one case per identifier. Most cases read one fixed member. The play, record,
 * speak, stop-speak, stop, new-file, open-file and save-file cases first test the _appDefine
 * field, and when it equals AppType.Primary they read a Primary-prefixed member instead.
 * Identifiers at or above 320000, and identifiers with no case, return null rather than throwing.
 * Because _appDefine is read on every call, it must hold its intended value before images are
 * requested, and images fetched earlier do not change when it changes later.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BitmapBmpLibraryControl
{
    public partial class BitmapBmpControl : UserControl
    {
        #region Enumerators

        /// <summary>
        /// Selects which image set GetImage uses for the switchable button groups. Only Primary
        /// changes the result: every comparison in GetImage tests for Primary, so Default and any
        /// other value fall to the standard members.
        /// </summary>
        public enum AppType
        {
            /// <summary>
            /// Default is explicitly 0, which is the value any AppType starts with before
            /// assignment. An _appDefine field that was never set therefore selects the standard
            /// images, not the Primary ones.
            /// </summary>
            Default = 0,
            /// <summary>
            /// Primary takes the implicit value 1, one more than Default. Appending a new member
            /// after it leaves both existing numeric values unchanged. Inserting one between them
            /// would shift Primary's value and change any stored integer form of it.
            /// </summary>
            Primary,
        }
        
        #endregion
        /// <summary>
        /// Resolves one identifier to an Image in three stages. First a range guard rejects values
        /// at or above 320000. Then a switch picks the member to read, consulting _appDefine for
        /// the switchable groups. Finally the chosen reference, or null, is returned. The method
        /// does not create images, so each call for the same identifier and the same _appDefine
        /// reads the same member. Callers must handle a null result: out-of-range identifiers and
        /// identifiers with no matching case both produce null.
        /// </summary>
        public Image GetImage(BitmapLibrary index)
        {
            // Starts as null so that every path that assigns nothing, either the early range exit
            // or the default case, hands null back to the caller instead of failing to compile or
            // throwing.
            Image image = null;

            // Compares the identifier's integer value, not its name, so any value cast from an
            // integer is filtered here. For example, (BitmapLibrary)320000 or
            // (BitmapLibrary)400000 returns at once. A value of 319999 passes and goes on to the
            // switch, where it yields null too unless some case matches it. Negative values are
            // not caught by this test and also go on to the switch.
            if ((int)index >= 320000)
            {
                // Returns the still-null image without entering the try block, so rejected
                // identifiers never touch any member and cannot raise an exception from a member
                // access.
                return image;
            }
            
            // Wraps the whole lookup so that any exception raised while reading a member, such as
            // a NullReferenceException if a member reference is null, passes through the catch
            // below before reaching the caller.
            try
            {
                // Every case ends in break after a single assignment, so exactly one member is
                // read per call. Cases may appear in any order because C# matches on value, not on
                // position. Two cases with the same constant value would fail to compile, which
                // keeps each identifier mapped to one member.
                switch (index)
                { 
                    // The first three mute identifiers read numbered members B3_1 to B3_3. The
                    // fourth, MuteUD, reads B3_4 much further down, and the D-series mute images
                    // use named members. Anyone looking for all mute mappings has to check both
                    // places.
                    case BitmapLibrary.MuteUE:
                        {
                            image = this.B3_1.Image;
                            break;
                        }
                    case BitmapLibrary.MuteUH:
                        {
                            image = this.B3_2.Image;
                            break;
                        }
                    case BitmapLibrary.MuteUP:
                        {
                            image = this.B3_3.Image;
                            break;
                        }
                    // These three identifiers read members whose names match the identifier
                    // exactly and are not affected by _appDefine, so they return the same picture
                    // in both application variants.
                    case BitmapLibrary.IntercomGray:
                        {
                            image = this.IntercomGray.Image;
                            break;
                        }
                    case BitmapLibrary.ModelStudentGray:
                        {
                            image = this.ModelStudentGray.Image;
                            break;
                        }
                    case BitmapLibrary.TeacherControlGray:
                        {
                            image = this.TeacherControlGray.Image;
                            break;
                        }
                    // The volume slider group has three identifiers, plain, H and D, unlike the
                    // four-state UE, UH, UP and UD groups elsewhere. A caller that requests any
                    // other volume-slider state has no case to match and gets null from the
                    // default branch.
                    case BitmapLibrary.VolumeSlider:
                        {
                            image = this.VolumeSlider.Image;
                            break;
                        }
                    case BitmapLibrary.VolumeSliderH:
                        {
                            image = this.VolumeSliderH.Image;
                            break;
                        }
                    case BitmapLibrary.VolumeSliderD:
                        {
                            image = this.VolumeSliderD.Image;
                            break;
                        }
                    // The repeat button maps eight identifiers to B14_1 through B14_8 in order:
                    // UE, UH, UP and UD take 1 to 4, and DE, DH, DP and DD take 5 to 8.
                    // RepeatButtonDE2 sits between them and reads a member from outside the B14
                    // series.
                    case BitmapLibrary.RepeatButtonUE:
                        {
                            image = this.B14_1.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonUH:
                        {
                            image = this.B14_2.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonUP:
                        {
                            image = this.B14_3.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonUD:
                        {
                            image = this.B14_4.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonDE:
                        {
                            image = this.B14_5.Image;
                            break;
                        }
                    // RepeatButtonDE2 is the only identifier here that reads B29, and it is
                    // independent of RepeatButtonDE, which reads B14_5. Changing one does not
                    // change the other.
                    case BitmapLibrary.RepeatButtonDE2:
                        {
                            image = this.B29.Image;
                            break;
                        }
                    // The numbering continues from B14_5, skipping past the DE2 case. DH takes
                    // B14_6, DP takes B14_7 and DD takes B14_8, so the D states still map in
                    // order.
                    case BitmapLibrary.RepeatButtonDH:
                        {
                            image = this.B14_6.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonDP:
                        {
                            image = this.B14_7.Image;
                            break;
                        }
                    case BitmapLibrary.RepeatButtonDD:
                        {
                            image = this.B14_8.Image;
                            break;
                        }
                    // The recap button follows the same eight-state layout as repeat. B13_1 to
                    // B13_4 cover UE, UH, UP and UD, and B13_5 to B13_8 cover DE, DH, DP and DD,
                    // with no extra variant in between.
                    case BitmapLibrary.RecapButtonUE:
                        {
                            image = this.B13_1.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonUH:
                        {
                            image = this.B13_2.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonUP:
                        {
                            image = this.B13_3.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonUD:
                        {
                            image = this.B13_4.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonDE:
                        {
                            image = this.B13_5.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonDH:
                        {
                            image = this.B13_6.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonDP:
                        {
                            image = this.B13_7.Image;
                            break;
                        }
                    case BitmapLibrary.RecapButtonDD:
                        {
                            image = this.B13_8.Image;
                            break;
                        }
                    // The set-clear button has three U-state identifiers and no UD. Its disabled
                    // look is a separate identifier, SetClearButtonDisabled, further down, which
                    // both the set and clear forms share.
                    case BitmapLibrary.SetClearButtonUE:
                        {
                            image = this.SetClearButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.SetClearButtonUH:
                        {
                            image = this.SetClearButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.SetClearButtonUP:
                        {
                            image = this.SetClearButtonUP.Image;
                            break;
                        }
                    // The clear form has DE, DH and DP identifiers with their own members. It has
                    // no DD identifier, so the disabled picture for this button comes only from
                    // SetClearButtonDisabled.
                    case BitmapLibrary.ClearButtonDE:
                        {
                            image = this.ClearButtonDE.Image;
                            break;
                        }
                    case BitmapLibrary.ClearButtonDH:
                        {
                            image = this.ClearButtonDH.Image;
                            break;
                        }
                    case BitmapLibrary.ClearButtonDP:
                        {
                            image = this.ClearButtonDP.Image;
                            break;
                        }
                    // A single disabled image serves both the set and clear forms. A caller that
                    // shows the button disabled receives the same picture whichever form is
                    // active.
                    case BitmapLibrary.SetClearButtonDisabled:
                        {
                            image = this.SetClearButtonDisabled.Image;
                            break;
                        }
                    // The left arrow maps E, H, P and D to B12_1 through B12_4 in order. These
                    // four start the B12 series, which continues through the right arrow, area and
                    // mark identifiers up to B12_15.
                    case BitmapLibrary.BMLeftArrowE:
                        {
                            image = this.B12_1.Image;
                            break;
                        }
                    case BitmapLibrary.BMLeftArrowH:
                        {
                            image = this.B12_2.Image;
                            break;
                        }
                    case BitmapLibrary.BMLeftArrowP:
                        {
                            image = this.B12_3.Image;
                            break;
                        }
                    case BitmapLibrary.BMLeftArrowD:
                        {
                            image = this.B12_4.Image;
                            break;
                        }
                    // Unlike the left arrow, the right arrow does not follow numeric order.
                    // BMRightArrowE reads B12_6 and BMRightArrowH reads B12_5, while P and D
                    // continue with B12_7 and B12_8. Anyone renumbering these members must keep
                    // that crossover, or the E and H pictures swap.
                    case BitmapLibrary.BMRightArrowE:
                        {
                            image = this.B12_6.Image;
                            break;
                        }
                    case BitmapLibrary.BMRightArrowH:
                        {
                            image = this.B12_5.Image;
                            break;
                        }
                    case BitmapLibrary.BMRightArrowP:
                        {
                            image = this.B12_7.Image;
                            break;
                        }
                    case BitmapLibrary.BMRightArrowD:
                        {
                            image = this.B12_8.Image;
                            break;
                        }
                    // The area pair reads B12_9 for the empty form and B12_10 for the filled form.
                    // Both are fixed reads with no _appDefine check.
                    case BitmapLibrary.BMAreaEmpty:
                        {
                            image = this.B12_9.Image;
                            break;
                        }
                    case BitmapLibrary.BMArea:
                        {
                            image = this.B12_10.Image;
                            break;
                        }
                    // The half-mark pair reads B12_11 for left and B12_12 for right, continuing
                    // the B12 numbering without gaps.
                    case BitmapLibrary.BMHalfMarkLeft:
                        {
                            image = this.B12_11.Image;
                            break;
                        }
                    case BitmapLibrary.BMHalfMarkRight:
                        {
                            image = this.B12_12.Image;
                            break;
                        }
                    // The mark identifiers close the B12 series at B12_13 to B12_15 with E, H and
                    // P only. There is no D mark identifier, so asking for a disabled mark picture
                    // has no matching case.
                    case BitmapLibrary.BMMarkE:
                        {
                            image = this.B12_13.Image;
                            break;
                        }
                    case BitmapLibrary.BMMarkH:
                        {
                            image = this.B12_14.Image;
                            break;
                        }
                    case BitmapLibrary.BMMarkP:
                        {
                            image = this.B12_15.Image;
                            break;
                        }
                    // This is the first of the switchable groups. Each play identifier reads a
                    // Primary-prefixed member when _appDefine equals AppType.Primary and its own
                    // same-named member otherwise. In the Primary set the four U states each have
                    // their own member.
                    case BitmapLibrary.PlayButtonUE:
                        {
                            // The test is repeated inside every switchable case rather than once
                            // at the top, so _appDefine is read at the moment of lookup. If it
                            // changes between two calls, the second call already returns the other
                            // set.
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUE.Image;
                            }
                            else
                            {
                                image = this.PlayButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.PlayButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUH.Image;
                            }
                            else
                            {
                                image = this.PlayButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.PlayButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUP.Image;
                            }
                            else
                            {
                                image = this.PlayButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.PlayButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUD.Image;
                            }
                            else
                            {
                                image = this.PlayButtonUD.Image;
                            }
                            break;
                        }
                    // In Primary mode the D-state play identifiers reuse the U-state Primary
                    // members instead of having their own. PlayButtonDE reads PrimaryPlayButtonUP,
                    // so with Primary set, DE and UP look the same. In Default mode DE still reads
                    // PlayButtonDE.
                    case BitmapLibrary.PlayButtonDE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUP.Image;
                            }
                            else
                            {
                                image = this.PlayButtonDE.Image; 
                            }
                            break;
                        }
                    // In Primary mode PlayButtonDH reads PrimaryPlayButtonUE. That is the same
                    // member PlayButtonUE reads, so a caller that switches between UE and DH sees
                    // no change in the picture.
                    case BitmapLibrary.PlayButtonDH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUE.Image;
                            }
                            else
                            {
                                image = this.PlayButtonDH.Image;
                            }
                            break;
                        }
                    // In Primary mode PlayButtonDP also reads PrimaryPlayButtonUE, so DH and DP
                    // share one picture in that variant. In Default mode they read separate
                    // members.
                    case BitmapLibrary.PlayButtonDP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUE.Image;
                            }
                            else
                            {
                                image = this.PlayButtonDP.Image;
                            }
                            break;
                        }
                    // In Primary mode PlayButtonDD reads PrimaryPlayButtonUD, pairing the two D
                    // and U variants of the same state. In Default mode it reads its own
                    // PlayButtonDD member.
                    case BitmapLibrary.PlayButtonDD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryPlayButtonUD.Image;
                            }
                            else
                            {
                                image = this.PlayButtonDD.Image;
                            }
                            break;
                        }
                    // The record group follows the play pattern exactly. The four U states read
                    // their own PrimaryRecord members when Primary is set, and the standard Record
                    // members otherwise.
                    case BitmapLibrary.RecordButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.RecordButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.RecordButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUH.Image;
                            }
                            else
                            {
                                image = this.RecordButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.RecordButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUP.Image;
                            }
                            else
                            {
                                image = this.RecordButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.RecordButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUD.Image;
                            }
                            else
                            {
                                image = this.RecordButtonUD.Image;
                            }
                            break;
                        }
                    // As with play, the Primary D states fold onto U members. DE reads
                    // PrimaryRecordButtonUP, DH and DP read PrimaryRecordButtonUE, and DD reads
                    // PrimaryRecordButtonUD. Editing a PrimaryRecord U image therefore also
                    // changes the matching D-state picture in Primary mode.
                    case BitmapLibrary.RecordButtonDE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUP.Image;
                            }
                            else
                            {
                                image = this.RecordButtonDE.Image;
                            }
                            break;
                        }
                    // In Primary mode RecordButtonDH reads PrimaryRecordButtonUE. RecordButtonDP,
                    // below, does the same, so in that variant the two states return one identical
                    // picture.
                    case BitmapLibrary.RecordButtonDH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.RecordButtonDH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.RecordButtonDP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.RecordButtonDP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.RecordButtonDD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUD.Image;
                            }
                            else
                            {
                                image = this.RecordButtonDD.Image;
                            }
                            break;
                        }
                    // The speak button has no Primary members of its own. In Primary mode all
                    // eight speak identifiers read PrimaryRecord members. For example,
                    // SpeakButtonUE and RecordButtonUE both return PrimaryRecordButtonUE. Only in
                    // Default mode do the speak identifiers read Speak-prefixed members.
                    case BitmapLibrary.SpeakButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUH.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUP.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUD.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonUD.Image;
                            }
                            break;
                        }
                    // In Primary mode the D-state speak identifiers follow the same folding as
                    // record. DE reads PrimaryRecordButtonUP, DH and DP read
                    // PrimaryRecordButtonUE, and DD reads PrimaryRecordButtonUD. Any change to
                    // those four PrimaryRecord images therefore affects record, speak and
                    // stop-speak together.
                    case BitmapLibrary.SpeakButtonDE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUP.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonDE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonDH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonDH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonDP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonDP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SpeakButtonDD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUD.Image;
                            }
                            else
                            {
                                image = this.SpeakButtonDD.Image;
                            }
                            break;
                        }
                    // Stop-speak has D-state identifiers only, with no U states. In Primary mode
                    // they read the same PrimaryRecord members as the D-state speak identifiers,
                    // so with Primary set StopSpeakButtonDE and SpeakButtonDE return the same
                    // picture. In Default mode each reads its own StopSpeak member.
                    case BitmapLibrary.StopSpeakButtonDE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUP.Image;
                            }
                            else
                            {
                                image = this.StopSpeakButtonDE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopSpeakButtonDH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.StopSpeakButtonDH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopSpeakButtonDP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUE.Image;
                            }
                            else
                            {
                                image = this.StopSpeakButtonDP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopSpeakButtonDD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryRecordButtonUD.Image;
                            }
                            else
                            {
                                image = this.StopSpeakButtonDD.Image;
                            }
                            break;
                        }
                    // The stop button switches between four PrimaryStop members and four standard
                    // Stop members. It has no D states, so only UE, UH, UP and UD are matched, and
                    // any other stop state has no case and returns null.
                    case BitmapLibrary.StopButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUE.Image;
                            }
                            else
                            {
                                image = this.StopButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUH.Image;
                            }
                            else
                            {
                                image = this.StopButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUP.Image;
                            }
                            else
                            {
                                image = this.StopButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.StopButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUD.Image;
                            }
                            else
                            {
                                image = this.StopButtonUD.Image;
                            }
                            break;
                        }
                    // In Primary mode the new-file identifiers read the PrimaryStop members.
                    // NewFileButtonUE returns PrimaryStopButtonUE, the same picture as
                    // StopButtonUE in that variant. Separate NewFile members are read only when
                    // _appDefine is not Primary.
                    case BitmapLibrary.NewFileButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUE.Image;
                            }
                            else
                            {
                                image = this.NewFileButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.NewFileButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUH.Image;
                            }
                            else
                            {
                                image = this.NewFileButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.NewFileButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUP.Image;
                            }
                            else
                            {
                                image = this.NewFileButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.NewFileButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryStopButtonUD.Image;
                            }
                            else
                            {
                                image = this.NewFileButtonUD.Image;
                            }
                            break;
                        }
                    // Open-file has its own four PrimaryOpenFile members, so unlike new-file and
                    // speak, its Primary pictures are not shared with any other button in the
                    // shown mapping.
                    case BitmapLibrary.OpenFileButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryOpenFileButtonUE.Image;
                            }
                            else
                            {
                                image = this.OpenFileButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.OpenFileButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryOpenFileButtonUH.Image;
                            }
                            else
                            {
                                image = this.OpenFileButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.OpenFileButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryOpenFileButtonUP.Image;
                            }
                            else
                            {
                                image = this.OpenFileButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.OpenFileButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimaryOpenFileButtonUD.Image;
                            }
                            else
                            {
                                image = this.OpenFileButtonUD.Image;
                            }
                            break;
                        }
                    // Save-file also has four dedicated PrimarySaveFile members. It is the last
                    // switchable group; every case after it reads a fixed member regardless of
                    // _appDefine.
                    case BitmapLibrary.SaveFileButtonUE:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimarySaveFileButtonUE.Image;
                            }
                            else
                            {
                                image = this.SaveFileButtonUE.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SaveFileButtonUH:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimarySaveFileButtonUH.Image;
                            }
                            else
                            {
                                image = this.SaveFileButtonUH.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SaveFileButtonUP:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimarySaveFileButtonUP.Image;
                            }
                            else
                            {
                                image = this.SaveFileButtonUP.Image;
                            }
                            break;
                        }
                    case BitmapLibrary.SaveFileButtonUD:
                        {
                            if (_appDefine == BitmapBmpControl.AppType.Primary)
                            {
                                image = this.PrimarySaveFileButtonUD.Image;
                            }
                            else
                            {
                                image = this.SaveFileButtonUD.Image;
                            }
                            break;
                        }
                    // From here on, no case consults _appDefine, so CD and all later identifiers
                    // return the same picture in both variants. Each group in this run has the
                    // four U states, read from same-named members.
                    case BitmapLibrary.CDButtonUE:
                        {
                            image = this.CDButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.CDButtonUH:
                        {
                            image = this.CDButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.CDButtonUP:
                        {
                            image = this.CDButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.CDButtonUD:
                        {
                            image = this.CDButtonUD.Image;
                            break;
                        }
                    // The DVD button group reads DvdButton members with the usual four U states.
                    // It is independent of the DvdPrevious and DvdNext groups further down, which
                    // have their own members.
                    case BitmapLibrary.DvdButtonUE:
                        {
                            image = this.DvdButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.DvdButtonUH:
                        {
                            image = this.DvdButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.DvdButtonUP:
                        {
                            image = this.DvdButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.DvdButtonUD:
                        {
                            image = this.DvdButtonUD.Image;
                            break;
                        }
                    // The my-files group is a fixed four-state mapping. Its member names match the
                    // identifier names, including the MY capitalization.
                    case BitmapLibrary.MYFilesButtonUE:
                        {
                            image = this.MYFilesButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.MYFilesButtonUH:
                        {
                            image = this.MYFilesButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.MYFilesButtonUP:
                        {
                            image = this.MYFilesButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.MYFilesButtonUD:
                        {
                            image = this.MYFilesButtonUD.Image;
                            break;
                        }
                    // The group-files group is a fixed four-state mapping, structured like
                    // my-files, with no D states.
                    case BitmapLibrary.GroupFilesButtonUE:
                        {
                            image = this.GroupFilesButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.GroupFilesButtonUH:
                        {
                            image = this.GroupFilesButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.GroupFilesButtonUP:
                        {
                            image = this.GroupFilesButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.GroupFilesButtonUD:
                        {
                            image = this.GroupFilesButtonUD.Image;
                            break;
                        }
                    // MuteUD completes the U series begun by B3_1 to B3_3 at the top of the
                    // switch. It reads B3_4 here, far from the other three mute U cases.
                    case BitmapLibrary.MuteUD:
                        {
                            image = this.B3_4.Image;
                            break;
                        }
                    // The D-state mute identifiers read named members rather than continuing the
                    // B3 numbering. Together with B3_1 to B3_4 they give mute eight states split
                    // across two naming schemes.
                    case BitmapLibrary.MuteDE:
                        {
                            image = this.MuteDE.Image;
                            break;
                        }
                    case BitmapLibrary.MuteDH:
                        {
                            image = this.MuteDH.Image;
                            break;
                        }
                    case BitmapLibrary.MuteDP:
                        {
                            image = this.MuteDP.Image;
                            break;
                        }
                    case BitmapLibrary.MuteDD:
                        {
                            image = this.MuteDD.Image;
                            break;
                        }
                    // The open-lesson-files group is a fixed U-state mapping. The matching close
                    // group below mirrors it member for member.
                    case BitmapLibrary.OpenLessonFilesButtonUE:
                        {
                            image = this.OpenLessonFilesButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.OpenLessonFilesButtonUH:
                        {
                            image = this.OpenLessonFilesButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.OpenLessonFilesButtonUP:
                        {
                            image = this.OpenLessonFilesButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.OpenLessonFilesButtonUD:
                        {
                            image = this.OpenLessonFilesButtonUD.Image;
                            break;
                        }
                    // The close-lesson-files group mirrors the open group with its own four
                    // members, so the two buttons can carry different pictures in every state.
                    case BitmapLibrary.CloseLessonFilesButtonUE:
                        {
                            image = this.CloseLessonFilesButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.CloseLessonFilesButtonUH:
                        {
                            image = this.CloseLessonFilesButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.CloseLessonFilesButtonUP:
                        {
                            image = this.CloseLessonFilesButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.CloseLessonFilesButtonUD:
                        {
                            image = this.CloseLessonFilesButtonUD.Image;
                            break;
                        }
                    // The gray button maps all eight states to B9_1 through B9_8 in the same order
                    // as repeat and recap: UE, UH, UP, UD, then DE, DH, DP, DD.
                    case BitmapLibrary.GrayButtonUE:
                        {
                            image = this.B9_1.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonUH:
                        {
                            image = this.B9_2.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonUP:
                        {
                            image = this.B9_3.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonUD:
                        {
                            image = this.B9_4.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonDE:
                        {
                            image = this.B9_5.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonDH:
                        {
                            image = this.B9_6.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonDP:
                        {
                            image = this.B9_7.Image;
                            break;
                        }
                    case BitmapLibrary.GrayButtonDD:
                        {
                            image = this.B9_8.Image;
                            break;
                        }
                    // The headset group has nine identifiers: the usual eight states plus
                    // HeadsetButtonActiveUE. The extra one reads a separate member, so the active
                    // picture can differ from HeadsetButtonUE.
                    case BitmapLibrary.HeadsetButtonUE:
                        {
                            image = this.HeadsetButtonUE.Image;
                            break;
                        }
                    // HeadsetButtonActiveUE has no H, P or D companions. Only the UE form has an
                    // active variant, and other active states have no case.
                    case BitmapLibrary.HeadsetButtonActiveUE:
                        {
                            image = this.HeadsetButtonActiveUE.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonUH:
                        {
                            image = this.HeadsetButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonUP:
                        {
                            image = this.HeadsetButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonUD:
                        {
                            image = this.HeadsetButtonUD.Image;
                            break;
                        }                                                           
                    // The D-state headset identifiers each read their own member, with no reuse of
                    // U members, unlike the Primary-mode folding of the play and record groups.
                    case BitmapLibrary.HeadsetButtonDE:
                        {
                            image = this.HeadsetButtonDE.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonDH:
                        {
                            image = this.HeadsetButtonDH.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonDP:
                        {
                            image = this.HeadsetButtonDP.Image;
                            break;
                        }
                    case BitmapLibrary.HeadsetButtonDD:
                        {
                            image = this.HeadsetButtonDD.Image;
                            break;
                        }
                    // The left player tab reads B18_1 to B18_4 for UE, UH, UP and UD in order. The
                    // right tab uses the B19 series in the same order.
                    case BitmapLibrary.PlayerTabLeftUE:
                        {
                            image = this.B18_1.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabLeftUH:
                        {
                            image = this.B18_2.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabLeftUP:
                        {
                            image = this.B18_3.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabLeftUD:
                        {
                            image = this.B18_4.Image;
                            break;
                        }
                    // The right player tab reads B19_1 to B19_4 in the same state order as the
                    // left tab's B18 members.
                    case BitmapLibrary.PlayerTabRightUE:
                        {
                            image = this.B19_1.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabRightUH:
                        {
                            image = this.B19_2.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabRightUP:
                        {
                            image = this.B19_3.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerTabRightUD:
                        {
                            image = this.B19_4.Image;
                            break;
                        }
                    // The player pointer images are grouped by mode (stop, play, pause, record and
                    // fast-forward), each in an Up and a Down form, and each form has four states.
                    // That gives forty identifiers that all read same-named members with no
                    // _appDefine check.
                    case BitmapLibrary.PlayerPointerStopUpUE:
                        {
                            image = this.PlayerPointerStopUpUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopUpUH:
                        {
                            image = this.PlayerPointerStopUpUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopUpUP:
                        {
                            image = this.PlayerPointerStopUpUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopUpUD:
                        {
                            image = this.PlayerPointerStopUpUD.Image;
                            break;
                        }
                    // The stop pointer's Down form has four states of its own, separate from the
                    // Up members above, so the Up and Down pictures can differ.
                    case BitmapLibrary.PlayerPointerStopDownUE:
                        {
                            image = this.PlayerPointerStopDownUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopDownUH:
                        {
                            image = this.PlayerPointerStopDownUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopDownUP:
                        {
                            image = this.PlayerPointerStopDownUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerStopDownUD:
                        {
                            image = this.PlayerPointerStopDownUD.Image;
                            break;
                        }
                    // The play pointer Up and Down forms follow the same four-state layout as the
                    // stop pointer.
                    case BitmapLibrary.PlayerPointerPlayUpUE:
                        {
                            image = this.PlayerPointerPlayUpUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayUpUH:
                        {
                            image = this.PlayerPointerPlayUpUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayUpUP:
                        {
                            image = this.PlayerPointerPlayUpUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayUpUD:
                        {
                            image = this.PlayerPointerPlayUpUD.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayDownUE:
                        {
                            image = this.PlayerPointerPlayDownUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayDownUH:
                        {
                            image = this.PlayerPointerPlayDownUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayDownUP:
                        {
                            image = this.PlayerPointerPlayDownUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPlayDownUD:
                        {
                            image = this.PlayerPointerPlayDownUD.Image;
                            break;
                        }
                    // The pause pointer repeats the Up and Down four-state layout, read from
                    // PlayerPointerPause members.
                    case BitmapLibrary.PlayerPointerPauseUpUE:
                        {
                            image = this.PlayerPointerPauseUpUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseUpUH:
                        {
                            image = this.PlayerPointerPauseUpUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseUpUP:
                        {
                            image = this.PlayerPointerPauseUpUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseUpUD:
                        {
                            image = this.PlayerPointerPauseUpUD.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseDownUE:
                        {
                            image = this.PlayerPointerPauseDownUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseDownUH:
                        {
                            image = this.PlayerPointerPauseDownUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseDownUP:
                        {
                            image = this.PlayerPointerPauseDownUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerPauseDownUD:
                        {
                            image = this.PlayerPointerPauseDownUD.Image;
                            break;
                        }
                    // The record pointer repeats the layout again with PlayerPointerRecord
                    // members. These members are unrelated to the record button's Primary images.
                    case BitmapLibrary.PlayerPointerRecordUpUE:
                        {
                            image = this.PlayerPointerRecordUpUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordUpUH:
                        {
                            image = this.PlayerPointerRecordUpUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordUpUP:
                        {
                            image = this.PlayerPointerRecordUpUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordUpUD:
                        {
                            image = this.PlayerPointerRecordUpUD.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordDownUE:
                        {
                            image = this.PlayerPointerRecordDownUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordDownUH:
                        {
                            image = this.PlayerPointerRecordDownUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordDownUP:
                        {
                            image = this.PlayerPointerRecordDownUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRecordDownUD:
                        {
                            image = this.PlayerPointerRecordDownUD.Image;
                            break;
                        }
                    // Here the mode word comes after Rev, as RevUp, while the Down group below
                    // uses RevFastForwardDown. The identifier names and member names match each
                    // other in both forms, so a search on one spelling finds only half of this
                    // pointer's cases.
                    case BitmapLibrary.PlayerPointerRevUpFastForwardUE:
                        {
                            image = this.PlayerPointerRevUpFastForwardUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevUpFastForwardUH:
                        {
                            image = this.PlayerPointerRevUpFastForwardUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevUpFastForwardUP:
                        {
                            image = this.PlayerPointerRevUpFastForwardUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevUpFastForwardUD:
                        {
                            image = this.PlayerPointerRevUpFastForwardUD.Image;
                            break;
                        }
                    // These four cases close the player pointer run. The member names repeat the
                    // RevFastForwardDown spelling of their identifiers exactly.
                    case BitmapLibrary.PlayerPointerRevFastForwardDownUE:
                        {
                            image = this.PlayerPointerRevFastForwardDownUE.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevFastForwardDownUH:
                        {
                            image = this.PlayerPointerRevFastForwardDownUH.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevFastForwardDownUP:
                        {
                            image = this.PlayerPointerRevFastForwardDownUP.Image;
                            break;
                        }
                    case BitmapLibrary.PlayerPointerRevFastForwardDownUD:
                        {
                            image = this.PlayerPointerRevFastForwardDownUD.Image;
                            break;
                        }
                    // The splash, about and application logos have a single state each. They are
                    // fixed reads, independent of _appDefine.
                    case BitmapLibrary.SplashLogo:
                        {
                            image = this.SplashLogo.Image;
                            break;
                        }
                    case BitmapLibrary.AboutLogo:
                        {
                            image = this.AboutLogo.Image;
                            break;
                        }
                    case BitmapLibrary.ApplicationLogo:
                        {
                            image = this.ApplicationLogo.Image;
                            break;
                        }
                    // The previous and next groups each have the four U states. They are separate
                    // from the DVD previous and next groups below, which read their own members.
                    case BitmapLibrary.PreviousUE:
                        {
                            image = this.PreviousUE.Image;
                            break;
                        }
                    case BitmapLibrary.PreviousUH:
                        {
                            image = this.PreviousUH.Image;
                            break;
                        }
                    case BitmapLibrary.PreviousUP:
                        {
                            image = this.PreviousUP.Image;
                            break;
                        }
                    case BitmapLibrary.PreviousUD:
                        {
                            image = this.PreviousUD.Image;
                            break;
                        }
                    case BitmapLibrary.NextUE:
                        {
                            image = this.NextUE.Image;
                            break;
                        }
                    case BitmapLibrary.NextUH:
                        {
                            image = this.NextUH.Image;
                            break;
                        }
                    case BitmapLibrary.NextUP:
                        {
                            image = this.NextUP.Image;
                            break;
                        }
                    case BitmapLibrary.NextUD:
                        {
                            image = this.NextUD.Image;
                            break;
                        }
                    // The DVD previous and next groups mirror the plain previous and next groups
                    // with Dvd-prefixed members. A change to one set does not affect the other.
                    case BitmapLibrary.DvdPreviousUE:
                        {
                            image = this.DvdPreviousUE.Image;
                            break;
                        }
                    case BitmapLibrary.DvdPreviousUH:
                        {
                            image = this.DvdPreviousUH.Image;
                            break;
                        }
                    case BitmapLibrary.DvdPreviousUP:
                        {
                            image = this.DvdPreviousUP.Image;
                            break;
                        }
                    case BitmapLibrary.DvdPreviousUD:
                        {
                            image = this.DvdPreviousUD.Image;
                            break;
                        }
                    case BitmapLibrary.DvdNextUE:
                        {
                            image = this.DvdNextUE.Image;
                            break;
                        }
                    case BitmapLibrary.DvdNextUH:
                        {
                            image = this.DvdNextUH.Image;
                            break;
                        }
                    case BitmapLibrary.DvdNextUP:
                        {
                            image = this.DvdNextUP.Image;
                            break;
                        }
                    case BitmapLibrary.DvdNextUD:
                        {
                            image = this.DvdNextUD.Image;
                            break;
                        }
                    // The balance control has a background pair, normal and disabled, and a
                    // four-state slider. The slider uses E, H, P and D suffixes, not the
                    // U-prefixed ones the button groups use.
                    case BitmapLibrary.BalanceBackground:
                        {
                            image = this.BalanceBackground.Image;
                            break;
                        }
                    case BitmapLibrary.BalanceBackgroundDisabled:
                        {
                            image = this.BalanceBackgroundDisabled.Image;
                            break;
                        }
                    // The balance slider identifiers end in E, H, P and D, matching the B12 arrow
                    // naming rather than the UE to UD button naming. A caller asking for a
                    // U-prefixed balance slider has no case.
                    case BitmapLibrary.BalanceSliderE:
                        {
                            image = this.BalanceSliderE.Image;
                            break;
                        }
                    case BitmapLibrary.BalanceSliderH:
                        {
                            image = this.BalanceSliderH.Image;
                            break;
                        }
                    case BitmapLibrary.BalanceSliderP:
                        {
                            image = this.BalanceSliderP.Image;
                            break;
                        }
                    case BitmapLibrary.BalanceSliderD:
                        {
                            image = this.BalanceSliderD.Image;
                            break;
                        }
                    // The sized button groups (50, 75, 120 and 150) each map all eight states to
                    // same-named members. The number belongs only to the names; this method does
                    // nothing with it numerically.
                    case BitmapLibrary.Button50UE:
                        {
                            image = this.Button50UE.Image;
                            break;
                        }
                    case BitmapLibrary.Button50UH:
                        {
                            image = this.Button50UH.Image;
                            break;
                        }
                    case BitmapLibrary.Button50UP:
                        {
                            image = this.Button50UP.Image;
                            break;
                        }
                    case BitmapLibrary.Button50UD:
                        {
                            image = this.Button50UD.Image;
                            break;
                        }
                    case BitmapLibrary.Button50DE:
                        {
                            image = this.Button50DE.Image;
                            break;
                        }
                    case BitmapLibrary.Button50DH:
                        {
                            image = this.Button50DH.Image;
                            break;
                        }
                    case BitmapLibrary.Button50DP:
                        {
                            image = this.Button50DP.Image;
                            break;
                        }
                    case BitmapLibrary.Button50DD:
                        {
                            image = this.Button50DD.Image;
                            break;
                        }
                    // The 75 group repeats the eight-state pattern of the 50 group. Each
                    // identifier reads the member whose name matches it.
                    case BitmapLibrary.Button75UE:
                        {
                            image = this.Button75UE.Image;
                            break;
                        }
                    case BitmapLibrary.Button75UH:
                        {
                            image = this.Button75UH.Image;
                            break;
                        }
                    case BitmapLibrary.Button75UP:
                        {
                            image = this.Button75UP.Image;
                            break;
                        }
                    case BitmapLibrary.Button75UD:
                        {
                            image = this.Button75UD.Image;
                            break;
                        }
                    case BitmapLibrary.Button75DE:
                        {
                            image = this.Button75DE.Image;
                            break;
                        }
                    case BitmapLibrary.Button75DH:
                        {
                            image = this.Button75DH.Image;
                            break;
                        }
                    case BitmapLibrary.Button75DP:
                        {
                            image = this.Button75DP.Image;
                            break;
                        }
                    case BitmapLibrary.Button75DD:
                        {
                            image = this.Button75DD.Image;
                            break;
                        }
                    // The 120 group uses the same eight-state mapping as the smaller sizes.
                    case BitmapLibrary.Button120UE:
                        {
                            image = this.Button120UE.Image;
                            break;
                        }
                    case BitmapLibrary.Button120UH:
                        {
                            image = this.Button120UH.Image;
                            break;
                        }
                    case BitmapLibrary.Button120UP:
                        {
                            image = this.Button120UP.Image;
                            break;
                        }
                    case BitmapLibrary.Button120UD:
                        {
                            image = this.Button120UD.Image;
                            break;
                        }
                    case BitmapLibrary.Button120DE:
                        {
                            image = this.Button120DE.Image;
                            break;
                        }
                    case BitmapLibrary.Button120DH:
                        {
                            image = this.Button120DH.Image;
                            break;
                        }
                    case BitmapLibrary.Button120DP:
                        {
                            image = this.Button120DP.Image;
                            break;
                        }
                    case BitmapLibrary.Button120DD:
                        {
                            image = this.Button120DD.Image;
                            break;
                        }
                    // The 150 group is the last sized group, with the same eight states and
                    // same-named members.
                    case BitmapLibrary.Button150UE:
                        {
                            image = this.Button150UE.Image;
                            break;
                        }
                    case BitmapLibrary.Button150UH:
                        {
                            image = this.Button150UH.Image;
                            break;
                        }
                    case BitmapLibrary.Button150UP:
                        {
                            image = this.Button150UP.Image;
                            break;
                        }
                    case BitmapLibrary.Button150UD:
                        {
                            image = this.Button150UD.Image;
                            break;
                        }
                    case BitmapLibrary.Button150DE:
                        {
                            image = this.Button150DE.Image;
                            break;
                        }
                    case BitmapLibrary.Button150DH:
                        {
                            image = this.Button150DH.Image;
                            break;
                        }
                    case BitmapLibrary.Button150DP:
                        {
                            image = this.Button150DP.Image;
                            break;
                        }
                    case BitmapLibrary.Button150DD:
                        {
                            image = this.Button150DD.Image;
                            break;
                        }
                    // The please-wait open and save images have a single state each and are read
                    // like the logos.
                    case BitmapLibrary.PleaseWaitOpen:
                        {
                            image = this.PleaseWaitOpen.Image;
                            break;
                        }
                    case BitmapLibrary.PleaseWaitSave:
                        {
                            image = this.PleaseWaitSave.Image;
                            break;
                        }
                    // PleaseWaitAnimation is handed out like any other identifier. This method
                    // neither starts nor stops any animation; it only returns the member's Image.
                    case BitmapLibrary.PleaseWaitAnimation:
                        {
                            image = this.PleaseWaitAnimation.Image;
                            break;
                        }
                    // The speed slider uses four U-state identifiers, unlike the balance and
                    // volume sliders, which use other suffix sets.
                    case BitmapLibrary.SliderSpeedUE:
                        {
                            image = this.SliderSpeedUE.Image;
                            break;
                        }
                    case BitmapLibrary.SliderSpeedUH:
                        {
                            image = this.SliderSpeedUH.Image;
                            break;
                        }
                    case BitmapLibrary.SliderSpeedUP:
                        {
                            image = this.SliderSpeedUP.Image;
                            break;
                        }
                    case BitmapLibrary.SliderSpeedUD:
                        {
                            image = this.SliderSpeedUD.Image;
                            break;
                        }
                    // Mark-to-speak maps a full eight states to same-named members, with no
                    // sharing between U and D pictures.
                    case BitmapLibrary.MarkToSpeakUE:
                        {
                            image = this.MarkToSpeakUE.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakUH:
                        {
                            image = this.MarkToSpeakUH.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakUP:
                        {
                            image = this.MarkToSpeakUP.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakUD:
                        {
                            image = this.MarkToSpeakUD.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakDE:
                        {
                            image = this.MarkToSpeakDE.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakDH:
                        {
                            image = this.MarkToSpeakDH.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakDP:
                        {
                            image = this.MarkToSpeakDP.Image;
                            break;
                        }
                    case BitmapLibrary.MarkToSpeakDD:
                        {
                            image = this.MarkToSpeakDD.Image;
                            break;
                        }
                    // This identifier and its member are both spelled Backback, and only a UE form
                    // exists, so other states for this picture have no case and return null.
                    case BitmapLibrary.HomeworkBackbackUE:
                        {
                            image = this.HomeworkBackbackUE.Image;
                            break;
                        }
                    // The round-table microphone request uses the words Up, Hover and Down rather
                    // than suffix letters. It has three states and no disabled form.
                    case BitmapLibrary.RoundTableRequestMicUp:
                        {
                            image = this.RoundTableRequestMicUp.Image;
                            break;
                        }
                    case BitmapLibrary.RoundTableRequestMicHover:
                        {
                            image = this.RoundTableRequestMicHover.Image;
                            break;
                        }
                    case BitmapLibrary.RoundTableRequestMicDown:
                        {
                            image = this.RoundTableRequestMicDown.Image;
                            break;
                        }
                    // The rich-text bold, italic and underline identifiers have one state each, so
                    // a toolbar using them must show pressed or hover looks some other way.
                    case BitmapLibrary.RichtextBold:
                        {
                            image = this.RichtextBold.Image;
                            break;
                        }
                    case BitmapLibrary.RichtextItalic:
                        {
                            image = this.RichtextItalic.Image;
                            break;
                        }
                    case BitmapLibrary.RichtextUnderline:
                        {
                            image = this.RichtextUnderline.Image;
                            break;
                        }
                    // The mode button is a fixed four-state mapping to same-named members.
                    case BitmapLibrary.ModeButtonUE:
                        {
                            image = this.ModeButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.ModeButtonUH:
                        {
                            image = this.ModeButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.ModeButtonUP:
                        {
                            image = this.ModeButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.ModeButtonUD:
                        {
                            image = this.ModeButtonUD.Image;
                            break;
                        }
                    // The RecWWW group is a fixed four-state mapping. Its member names keep the
                    // identifier's capitalization.
                    case BitmapLibrary.RecWWWButtonUE:
                        {
                            image = this.RecWWWButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.RecWWWButtonUH:
                        {
                            image = this.RecWWWButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.RecWWWButtonUP:
                        {
                            image = this.RecWWWButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.RecWWWButtonUD:
                        {
                            image = this.RecWWWButtonUD.Image;
                            break;
                        }
                    // RecAux is the last mapped group. Any identifier added to BitmapLibrary after
                    // it needs a new case here, or GetImage returns null for it through the
                    // default branch.
                    case BitmapLibrary.RecAuxButtonUE:
                        {
                            image = this.RecAuxButtonUE.Image;
                            break;
                        }
                    case BitmapLibrary.RecAuxButtonUH:
                        {
                            image = this.RecAuxButtonUH.Image;
                            break;
                        }
                    case BitmapLibrary.RecAuxButtonUP:
                        {
                            image = this.RecAuxButtonUP.Image;
                            break;
                        }
                    case BitmapLibrary.RecAuxButtonUD:
                        {
                            image = this.RecAuxButtonUD.Image;
                            break;
                        }
                    // Identifiers below 320000 that match no case, including negative values and
                    // integers cast to BitmapLibrary, leave image as null. The caller then
                    // receives null with no exception.
                    default:
                        {
                            break;
                        }
                }
            }
            catch
            {
                // The bare throw rethrows the caught exception with its original stack trace.
                // Nothing is logged, wrapped or replaced, so a failure while reading a member
                // reaches the caller exactly as raised.
                throw;
            }
            // Reached after every matched case and after the default. It returns the member's
            // Image when a case matched, and otherwise the null set at the start of the method.
            return image;
        }
    }
}
