/*
 * Runs an earthquake response-spectrum post-processing job as a fixed sequence of stages from one
 * static driver. It reads the option file and opens the eigenvalue result model. When a static
 * result file is named, it also combines modal forces, builds load combinations, writes a new
 * result file and prints member forces. Base loads from the mass model and a merge of static and
 * eigen results follow in both cases. Each stage is switched on by a flag on InputOptions and
 * timed with one shared stopwatch that is restarted per stage. Reports go to a listing file and
 * progress to the console and the caller's log, and a positive status from a stage ends the run.
 */
using SINReadAndProcessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FramePostProcessing.EarthquakeRSA
{
    /// <summary>
    /// AnalysisRun Runs the Earthquake analysis.
    /// </summary>
    public static class AnalysisRun
    {
        /// <summary>
        /// Driver for earthquake analysis
        /// </summary>
        /// <param name="WorkspaceFolder">Full path the workspace folder</param>
        /// <param name="EigenvFileName">Eigenvalue results file name</param>
        /// <param name="StaticFileName">Static results file name</param>
        /// <param name="massfile">mass file name</param>
        /// <param name="InputFileName">input file name</param>
        /// <param name="logFile">log file handle</param>
        /// <returns>0 is OK</returns>
        public static int Driver(string WorkspaceFolder, string EigenvFileName, string StaticFileName, string massfile, string InputFileName, StreamWriter logFile)
        {
            // Two stopwatches are used: processMain spans the whole run for the final total, while
            // stopWatch is restarted for each stage so that each printed time covers only that
            // stage.
            System.Diagnostics.Stopwatch processMain = new System.Diagnostics.Stopwatch();
            processMain.Start();
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            // The results file is opened before any input is validated; the using declaration
            // closes it on every return, the early ones included.
            using StreamWriter resultFile = Tools.OpenFile(WorkspaceFolder, "EarthquakeRSA.lis");

            // Holds the status returned by InputOptions.Process and is also the value Driver
            // returns at its normal end.
            int option = 0;
            // Debug is fixed on, so every block guarded by it below always writes its extra
            // listing to the log.
            bool debug = true;
            bool staticFileNoneExist = false;
            // "NONE" is the default Main passes when only four arguments are given; it routes the
            // run to the base-load-only branch and skips every stage that needs a static model.
            if (StaticFileName == "NONE")
            {
                staticFileNoneExist = true;
            }
            #region read_Input_files
            // The input name is combined with the workspace folder; if the name is already a full
            // path, Path.Combine returns that path unchanged, which is why Main can pass either
            // form.
            InputOptions inputOptions = new InputOptions(Path.Combine(WorkspaceFolder, InputFileName));
            inputOptions.SetLogFile(logFile);
            inputOptions.SetDebug(false);
            // Any positive result from Process aborts with code 1 before any model is opened; the
            // listing file has already been created by then.
            option = inputOptions.Process();
            if (option > 0) //error
            {
                return 1;
            }
            #endregion read_Input_files

            // eqkAnalysis carries state between stages: the eigen model, the BeamForces dictionary
            // filled during load combination, and the mass data that the base-load calculation
            // reads afterwards.
            EarthquakeAnalysis eqkAnalysis = new EarthquakeAnalysis();
            eqkAnalysis.SetLogFile(logFile);
            eqkAnalysis.SetDebug(false);
            #region open_eigen_model
            Console.WriteLine("\n- Open Eigenvalue SIF Model start ... ");
            logFile.WriteLine("\n- Open Eigenvalue SIF Model start ... ");
            // A nonzero status from opening the eigenvalue model aborts the run with code 2.
            if (eqkAnalysis.OpenSifModel(WorkspaceFolder, EigenvFileName) != 0)
            {
                Console.WriteLine("  *** Error in Open SIF Model");
                logFile.WriteLine("  *** Error in Open SIF Model");
                return 2;
            }
            Console.WriteLine("- Open Eigenvalue SIF done ");
            logFile.WriteLine("- Open Eigenvalue SIF done ");

            FEModel femEigen = eqkAnalysis.GetFEModel();
            femEigen.SetLogFile(logFile);
            // Collects the names of the earthquake result cases built in this run; it stays empty
            // when there is no static file or modal combination is off, and member-force printing
            // later selects from it.
            List<string> eqkLoadcaseNames = new List<string>();

            // The log line below reads indices 0 to 4, so a missing or wrongly sized UnitFactors
            // array is replaced by a fixed five-element default rather than left to throw.
            if (femEigen.UnitFactors == null || femEigen.UnitFactors.Length != 5)
            {
                logFile.WriteLine(" * Warning: No UNITS card found in Eigenvalue model.");
                femEigen.UnitFactors = new double[] { 5, 1, 1, 1, 1 };
            }
            logFile.WriteLine("\n---UnitFactor of  Eigen FE =" + femEigen.UnitFactors[0].ToString() + "  " + femEigen.UnitFactors[1].ToString() + "  " + femEigen.UnitFactors[2].ToString() + "  " + femEigen.UnitFactors[3].ToString() + "  " + femEigen.UnitFactors[4].ToString());
            logFile.WriteLine("       funit, lunit, munit = " + femEigen.GetForceUnitLabel() + ", " + femEigen.GetLengthUnitLabel() + ", " + femEigen.GetMassUnitLabel());

            if (option > 0)
            {
                return option;
            }
            stopWatch.Stop();
            // ElapsedMilliseconds is divided by 1000.0 to print seconds with a fraction, for
            // example 2350 ms gives 2.35 s.
            double elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
            Console.WriteLine("Open Eigenvalue SIF Model Execution Time: {0} s", elapsedTime);
            logFile.WriteLine("Open Eigenvalue SIF Model Execution Time: {0} s", elapsedTime);
            #endregion open_eigen_model

            #region open_Static_model
            // Everything from here to the matching else needs a static model: modal and load
            // combination, the new result file and member-force printing.
            if (!staticFileNoneExist)
            {
                stopWatch.Restart();
                StaticAnalysis staticAnalysis = new StaticAnalysis();
                staticAnalysis.SetLogFile(logFile);
                staticAnalysis.SetDebug(false);
                Console.WriteLine("\n- Open Static SIF Model start ... ");
                logFile.WriteLine("\n- Open Static SIF Model start ... ");
                if (staticAnalysis.OpenSifModel(WorkspaceFolder, StaticFileName) != 0)
                {
                    Console.WriteLine("  *** Error in Open SIF Model");
                    logFile.WriteLine("  *** Error in Open SIF Model");
                    return 2;
                }
                Console.WriteLine("- Open Static SIF done ");
                logFile.WriteLine("- Open Static SIF done ");

                FEModel FemStatic = staticAnalysis.GetFEModel();
                FemStatic.SetLogFile(logFile);

                // The static model's case names are written to the listing before anything else
                // from this branch.
                staticAnalysis.PrintLCNames(resultFile);

                // Same fallback as for the eigen model, needed for the same five-index log line.
                if (FemStatic.UnitFactors == null || FemStatic.UnitFactors.Length != 5)
                {
                    logFile.WriteLine(" * Warning - No UNITS card found in Static model");
                    FemStatic.UnitFactors = new double[] { 5, 1, 1, 1, 1 };
                }
                logFile.WriteLine("\n---UnitFactor of Static FE =" + FemStatic.UnitFactors[0].ToString() + "  " + FemStatic.UnitFactors[1].ToString() + "  " + FemStatic.UnitFactors[2].ToString() + "  " + FemStatic.UnitFactors[3].ToString() + "  " + FemStatic.UnitFactors[4].ToString());
                logFile.WriteLine("       funit, lunit, munit = " + FemStatic.GetForceUnitLabel() + ", " + FemStatic.GetLengthUnitLabel() + ", " + FemStatic.GetMassUnitLabel());
                stopWatch.Stop();
                elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                Console.WriteLine("Open Static SIF Model Execution Time: {0} s", elapsedTime);
                logFile.WriteLine("Open Static SIF Model Execution Time: {0} s", elapsedTime);
                #endregion open_Static_model

                #region Modal_combination
                // Modal combination runs only when requested; when it is off, eqkLoadcaseNames
                // stays empty and member-force printing later sees only static cases.
                if (inputOptions.RunModalCombination)
                {
                    stopWatch.Restart();

                    #region read_modal_result_and_combine
                    Console.WriteLine("\n --- Analysis: EQK combination and create new SIN file --- ");
                    Console.WriteLine("Modal Combination start ...");
                    logFile.WriteLine("\n- Modal Combination start ...");
                    // Combines the modal forces held by eqkAnalysis using the method in
                    // ModalCombinationMethod; the int-keyed result feeds both the plain "EQK" case
                    // and every load combination below.
                    IDictionary<int, double[,]> combinedModalForces = eqkAnalysis.ModalForcesCombination(inputOptions);
                    Console.WriteLine("\nModal Combination " + inputOptions.ModalCombinationMethod + " done!");
                    logFile.WriteLine("- Modal Combination " + inputOptions.ModalCombinationMethod + " done!");
                    stopWatch.Stop();
                    elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                    Console.WriteLine("Modal Combination Execution Time: {0} s", elapsedTime);
                    logFile.WriteLine("Modal Combination Execution Time: {0} s", elapsedTime);
                    #endregion read_modal_result_and_combine

                    #region Load_combination
                    ///////////// Load Combination starts///////////// 
                    /////////////////////////////////////////////////
                    stopWatch.Restart();
                    // The order of this list sets the order of cases handed to
                    // CreateNewResultFile: "EQK" first, then each combination that produced
                    // results, in input order.
                    List<ElementForces> eqkForcesLoadCombination = new List<ElementForces>();

                    ElementForces eqkForceResults = new ElementForces("EQK", combinedModalForces);
                    // BeamForces keeps the first entry for each name, so an existing "EQK" entry
                    // is not replaced, while the new object is still added to the list and to the
                    // name list.
                    if (!eqkAnalysis.BeamForces.ContainsKey("EQK"))
                    {
                        eqkAnalysis.BeamForces.Add("EQK", eqkForceResults);
                    }
                    eqkForcesLoadCombination.Add(eqkForceResults);
                    eqkLoadcaseNames.Add("EQK");
                    string loadCaseNameOption;
                    List<LoadCombination> loadCombinations;


                    if (debug)
                    {
                        // Lists the static model's LCNumberIRESMap pairs so the log shows which
                        // result sets the combinations can draw on.
                        logFile.WriteLine("\n---LCNumber_IRES =" + FemStatic.LCNumberIRESMap.Count);
                        if (FemStatic.LCNumberIRESMap.Count > 0)
                        {
                            foreach (var pair in FemStatic.LCNumberIRESMap)
                            {
                                logFile.WriteLine("LC number: " + pair.Key + "  Ires:" + pair.Value);
                            }
                        }

                        logFile.WriteLine("\n---Number of TDRESREF=" + FemStatic.LCNameIRESMap.Count);
                        if (FemStatic.LCNameIRESMap.Count > 0)
                        {
                            string stri = String.Format("{0, 12} {1, 8} {2, 8} {3, 8}", "ResName", "Ires", "CPLX", "CALTY");
                            logFile.WriteLine(stri);
                            foreach (KeyValuePair<String, int> pair in FemStatic.LCNameIRESMap)
                            {
                                string resName = pair.Key;
                                int ires = pair.Value;
                                int cplx = -1;
                                int calty = -1;
                                double[] resultReference;
                                // Fills the CPLX and CALTY columns from index 5 and index 4 of the
                                // RDRESREF record; both stay -1 when no record exists for that
                                // Ires, which marks it in the table.
                                if (FemStatic.RDRESREF.TryGetValue(ires, out resultReference))
                                {
                                    cplx = (int)resultReference[5];
                                    calty = (int)resultReference[4];
                                }
                                stri = String.Format("{0, 12} {1, 8} {2, 8} {3, 8}", resName, ires, cplx, calty);
                                logFile.WriteLine(stri);
                            }
                        }
                        if (inputOptions.LoadCombinationExist)
                        {
                            foreach (LoadCombination loadCombination in inputOptions.LoadCombinations)
                            {
                                logFile.WriteLine("\nLoad combination starts ... " + loadCombination.Name);
                                logFile.WriteLine("{0,12}  {1,10}", " LC Name:", "  Factor");
                                foreach (KeyValuePair<string, double> pair in loadCombination.LoadcaseFactor)
                                {
                                    logFile.WriteLine("{0,10} {1,10}", pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                    // These are read outside the debug block so the combination step and
                    // CreateNewResultFile get them whatever the debug setting.
                    loadCaseNameOption = inputOptions.LoadCaseNameOption;
                    loadCombinations = inputOptions.LoadCombinations;

                    if (inputOptions.LoadCombinationExist)
                    {
                        foreach (LoadCombination comb in loadCombinations)
                        {
                            // The trimmed name is the key used in BeamForces and in the name list,
                            // so leading or trailing blanks in the input name never reach the
                            // output.
                            string eqkResultCaseName = comb.Name.Trim();
                            //single combination
                            IDictionary<int, double[,]> eqkCombineResults = FemStatic.EqkLoadCombination(combinedModalForces, comb, loadCaseNameOption);
                            // A null result skips that combination entirely: it goes into neither
                            // the list, BeamForces nor the case names, so it cannot be printed
                            // later either.
                            if (eqkCombineResults != null)
                            {
                                ElementForces eqkCombineForceResults = new ElementForces(eqkResultCaseName, eqkCombineResults);
                                eqkForcesLoadCombination.Add(eqkCombineForceResults);
                                // With two combinations of the same trimmed name, BeamForces keeps
                                // the first, but both are passed to the new result file and the
                                // name appears twice in the name list.
                                if (!eqkAnalysis.BeamForces.ContainsKey(eqkResultCaseName))
                                {
                                    eqkAnalysis.BeamForces.Add(eqkResultCaseName, eqkCombineForceResults);
                                }
                                eqkLoadcaseNames.Add(eqkResultCaseName);
                            }
                        }
                    }
                    if (debug)
                    {
                        logFile.WriteLine("Load combination DONE!");
                    }
                    // Hands every earthquake case, "EQK" and the combinations, to the eigen model;
                    // earthquake member forces are later printed through femEigen, so this must
                    // run before that.
                    femEigen.SetBeamEndForces(eqkAnalysis.BeamForces);

                    stopWatch.Stop();
                    elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                    Console.WriteLine("Load Combination Execution Time: {0} s", elapsedTime);
                    logFile.WriteLine("Load Combination Execution Time: {0} s", elapsedTime);
                    /////////////////////////////////////////////////
                    ///////////// Load Combination ends ///////////// 
                    #endregion Load_combination

                    #region create_new_results
                    stopWatch.Restart();
                    Console.WriteLine("Create NewResultFile start ...");
                    logFile.WriteLine("\n Create NewResultFile start ...");
                    // Writes the earthquake cases into a new result file based on the static file,
                    // passing the static LCNameIRESMap along with the combinations; the returned
                    // name is what is checked and copied below.
                    string newSIFFileName = eqkAnalysis.CreateNewResultFile(WorkspaceFolder, StaticFileName, "New_R1.SIN", eqkForcesLoadCombination, loadCombinations, FemStatic.LCNameIRESMap);
                    Console.WriteLine("Create NewResultFile done!");
                    logFile.WriteLine("Create NewResultFile done!");

                    eqkAnalysis.PrintRESNames(resultFile);

                    //convert sin file to sif
                    if (File.Exists(Path.Combine(WorkspaceFolder, newSIFFileName)))
                    {
                        // The new file is kept as EQK_R1.SIF, overwriting any earlier copy,
                        // because the New_R1 files are deleted just below.
                        File.Copy(newSIFFileName, Path.Combine(WorkspaceFolder, "EQK_R1.SIF"), true);
                        string wildResultFileName = "New_R1*.*";
                        // Every top-level workspace file whose name starts with New_R1 is found;
                        // any whose path contains ".SIN" (case-sensitive) is first copied over
                        // R1.SIN, then every match is deleted. With several matching .SIN files
                        // the last one copied wins; for example New_R1.SIN becomes R1.SIN and
                        // New_R1.SIN is removed.
                        string[] filenames = Directory.GetFiles(WorkspaceFolder, wildResultFileName, System.IO.SearchOption.TopDirectoryOnly);
                        if (debug)
                        {
                            logFile.WriteLine("\n  files found   is " + filenames.Length + " with keyword: " + wildResultFileName);
                        }
                        foreach (string fileName in filenames)
                        {
                            if (fileName.Contains(".SIN"))
                            {
                                File.Copy(fileName, Path.Combine(WorkspaceFolder, "R1.SIN"), true);
                            }
                            if (debug)
                            {
                                logFile.WriteLine("  file  " + fileName + "  is deleted.");
                            }
                            //delete the file
                            File.Delete(fileName);
                        }
                    }
                    else
                    {
                        // A missing new file is only logged; the run continues and its return
                        // status is unchanged.
                        if (debug)
                        {
                            logFile.WriteLine("\n *** Error - New SIF file does not exist ");
                        }
                    }
                    stopWatch.Stop();
                    elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                    Console.WriteLine("Create New SIF file Execution Time: {0} s", elapsedTime);
                    logFile.WriteLine("Create New SIF file Execution Time: {0} s", elapsedTime);
                    #endregion create_new_results
                }
                #endregion Modal_combination

                #region print_member_force
                // Member-force printing works from the static model even when modal combination
                // was skipped.
                if (inputOptions.PrintMemberForce)
                {
                    logFile.Write("\n- PrintMemberForce Start ... ");

                    // Beam end forces of the static model are extracted here, before its
                    // PrintMemberForces call below.
                    FemStatic.ExtractBeamEndForces();

                    List<string> allConceptsList = new List<string>();
                    List<string> selectedConceptsList = new List<string>();
                    //All Static Concepts
                    foreach (var item in FemStatic.Concept_Name_Id)
                    {
                        allConceptsList.Add(item.Key);
                    }
                    // With AllMembers, selectedConceptsList refers to the same list as
                    // allConceptsList, not a copy; otherwise the member names come straight from
                    // the input file without being checked against the model.
                    if (inputOptions.AllMembers)
                    {
                        selectedConceptsList = allConceptsList;
                    }
                    else
                    {
                        selectedConceptsList = inputOptions.SelectedElement;
                    }
                    //All Static Load cases

                    List<string> allStaticLoadCasesList = new List<string>();
                    foreach (KeyValuePair<string, int> item in FemStatic.LCNameIRESMap)
                    {
                        allStaticLoadCasesList.Add(item.Key);
                    }

                    {
                        if (debug)
                        {

                            logFile.Write("\n- AllStaticLoadcases: ");
                            foreach (var item in allStaticLoadCasesList)
                            {
                                logFile.Write("   " + item);
                            }
                            logFile.Write("\n- ALL eqkResultcases: ");
                            foreach (var item in eqkLoadcaseNames)
                            {
                                logFile.Write("   " + item);
                            }
                            logFile.WriteLine("\n  ");
                        }

                        List<string> staticLoadCasesList = new List<string>();
                        List<string> eqkLoadCasesList = new List<string>();

                        // When all load cases are requested, the case lists are the same objects
                        // as the full lists rather than copies.
                        if (inputOptions.AllLoadcases)
                        {
                            staticLoadCasesList = allStaticLoadCasesList;
                            eqkLoadCasesList = eqkLoadcaseNames;
                        }
                        else
                        {
                            // Each selected name goes to the static list if the static model has
                            // it, otherwise to the earthquake list if it was built in this run; a
                            // name in both is printed only as static, and a name in neither is
                            // dropped without a message.
                            foreach (string item in inputOptions.SelectedLoadcase)
                            {
                                if (allStaticLoadCasesList.Contains(item))
                                {
                                    staticLoadCasesList.Add(item);
                                }
                                else if (eqkLoadcaseNames.Contains(item))
                                {
                                    eqkLoadCasesList.Add(item);
                                }
                            }
                        }
                        if (debug)
                        {
                            logFile.Write("\n- EqkLoadcasestoPrint: ");
                            foreach (var item in eqkLoadCasesList)
                            {
                                logFile.Write("   " + item);
                            }
                            logFile.Write("\n- StaticLoadcasesToPrint: ");
                            foreach (var item in staticLoadCasesList)
                            {
                                logFile.Write("   " + item);
                            }
                            logFile.WriteLine("\n  ");
                        }
                        // Earthquake cases are printed through the eigen model, which received
                        // them through SetBeamEndForces, then static cases through the static
                        // model, both into the same listing in that order.
                        femEigen.PrintMemberForces(selectedConceptsList, eqkLoadCasesList, false, resultFile);
                        FemStatic.PrintMemberForces(selectedConceptsList, staticLoadCasesList, false, resultFile);
                        logFile.Write("\n- PrintMemberForce Done. ");
                    }
                }
                #endregion print_member_force
            }
            else //baseload only
            {
                // Without a static model only the base-load and merge stages below can do work.
                Console.WriteLine(" Base Load only ... ");
            }

            #region Base_load
            //////////////////////////////////////
            ///////////// Base Load //////////// 
            //////////////////////////////////////

            if (inputOptions.PrintBaseload)
            {
                // Base loads are calculated for both branches, with or without a static model.
                Console.WriteLine("\n --- Analysis: Base Load calculation --- ");
                stopWatch.Restart();
                Console.WriteLine("Mass matrix processing start");
                logFile.WriteLine("\n- Mass matrix processing start ... ");
                // The mass model is read into eqkAnalysis before the base-load calculation that
                // depends on it; a positive status becomes Driver's return value after the stage
                // time is printed.
                int failed = eqkAnalysis.ProcessMassModel(WorkspaceFolder, massfile);
                Console.WriteLine("Mass matrix processing done!");
                logFile.WriteLine("- Mass matrix processing done. ");

                stopWatch.Stop();
                elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                Console.WriteLine("Mass matrix processing Execution Time: {0} s", elapsedTime);
                logFile.WriteLine("Mass matrix processing Execution Time: {0} s", elapsedTime);

                if (failed > 0)
                {
                    Console.WriteLine(" *** Error in Mass matrix or Eigenvectors ");
                    logFile.WriteLine(" *** Error in Mass matrix or Eigenvectors ");
                    return failed;
                }
                stopWatch.Restart();
                logFile.WriteLine("\n- Calculate Base Loads start ... ");
                // useFwkBaseLoadMethod is also what selects PrintBaseLoads or PrintForceSum
                // further down, so the printed form follows the chosen method.
                if (!inputOptions.useFwkBaseLoadMethod)
                {
                    logFile.WriteLine("  ... New effective static loads method   ");
                }
                else
                {
                    logFile.WriteLine("  ... Old Framework base reaction method  ");
                }
                // Same rule as for the mass model: a positive status ends the run with that code,
                // after the timing is printed.
                failed = eqkAnalysis.CalculateBaseLoads(inputOptions);
                Console.WriteLine("\nCalculate Base Loads " + inputOptions.ModalCombinationMethod + " - done");
                logFile.WriteLine("- Calculate Base Loads " + inputOptions.ModalCombinationMethod + " - done");
                stopWatch.Stop();
                elapsedTime = stopWatch.ElapsedMilliseconds / 1000.0;
                Console.WriteLine("Calculate Base Loads Execution Time: {0} s", elapsedTime);
                logFile.WriteLine("Calculate Base Loads Execution Time: {0} s", elapsedTime);

                if (failed > 0)
                {
                    Console.WriteLine(" *** Error in Calculate Base Loads");
                    logFile.WriteLine(" *** Error in Calculate Base Loads");
                    return failed;
                }
                // The effective modal mass and modal load factor tables are optional and are
                // written to the listing before the base loads.
                if (inputOptions.PrintEffectModalMass)
                {
                    logFile.WriteLine("\n- PrintEffectModalMass start ... ");
                    eqkAnalysis.PrintEffModalMass(resultFile);
                    logFile.WriteLine("- PrintEffectModalMass done. ");
                }
                if (inputOptions.PrintModalLoadFactor)
                {
                    logFile.WriteLine("\n- PrintModalLoadFactor start ... ");
                    eqkAnalysis.PrintMLF(resultFile);
                    logFile.WriteLine("- PrintModalLoadFactor done. ");
                }
                if (inputOptions.PrintBaseload)
                {
                    logFile.WriteLine("\n- PrintBaseload start ... ");
                    if (!inputOptions.useFwkBaseLoadMethod)
                    {
                        eqkAnalysis.PrintBaseLoads(resultFile, inputOptions);
                    }
                    else
                    {
                        eqkAnalysis.PrintForceSum(resultFile, inputOptions);
                    }
                    logFile.WriteLine("- PrintBaseload done. ");
                }
            }
            #endregion Base_load

            #region Merge_Static_Eigen
            /////////////////////////////////////////////////
            ///////////// Merge Static and Eigen results //// 
            /////////////////////////////////////////////////
            if (inputOptions.MergeStaticEigen)
            {
                Console.WriteLine("\n --- Analysis Merge Static Eigen --- ");
                // Any earlier merged file is deleted first so the merge starts from nothing; Merge
                // receives the workspace folder and the file names as given, and StaticFileName
                // can still be "NONE" here.
                string mergFile = "mergedFile_R1.SIN";
                string mergResultFile = Path.Combine(WorkspaceFolder, mergFile);
                if (File.Exists(mergResultFile))
                {
                    File.Delete(mergResultFile);
                    Console.WriteLine("Existing Merged file Deleted.");
                }
                HandleResultSinFiles.Merge(WorkspaceFolder, EigenvFileName, StaticFileName, mergFile);

                Console.WriteLine("Status - Merging files");
            }
            #endregion Merge_Static_Eigen
            #region other_options (not available ?)
            // Option value 10 only prints a message and does not change the return value.
            if (inputOptions.Option == 10)
            {
                Console.WriteLine("ERROR: Analysis not supported ...");
            }
            #endregion other_options (not available ?)

            processMain.Stop();
            double totalElapsedTime = processMain.ElapsedMilliseconds / 1000.0;
            Console.WriteLine("Total Execution Time: {0} s", totalElapsedTime);
            logFile.WriteLine("Total Execution Time: {0} s", totalElapsedTime);
            logFile.WriteLine("-----------------------------------------------------------");
            logFile.WriteLine("End of Logfile");
            // On a normal end the caller's log writer is flushed and closed here, so it can't be
            // written after Driver returns; the listing is closed explicitly too, ahead of the
            // using declaration disposing it.
            logFile.Flush();
            logFile.Close();
            resultFile.Flush();
            resultFile.Close();
            // option is zero or negative here because positive values returned earlier; Main
            // counts only 0 as success.
            return option;
        }
    }
}
