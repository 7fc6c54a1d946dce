/*
 * Keeps the program's saved settings: named pattern collections, each holding groups of file-name
 * patterns with an optional byte signature, plus a path list and an active filter index.
 * LoadFromDisk reads them with BinaryFormatter from a fixed file in the user profile folder. It
 * falls back to the built-in sets of CreateDefaultPatterns when the file is missing or unreadable,
 * or when _PattsInvalid rejects it. SaveToDisk writes m_pStore back to the same file.
 * GetDeepCopyOfPatternsCollection hands out separate copies, so edits to them don't reach
 * m_pStore.
 */
namespace CompilationCleaner
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary ;

	using Microsoft.VisualC;

	/// <summary>
	/// Summary description for Storage.
	/// </summary>
	public class MStorage
	{
		// Minimum necessities in order to be able to save pattern groups
		[MiscellaneousBits(1)]
		[Serializable]
		public class PattGroup
		{
			public string		psName ;
			public string[]		aPattStrs ;
			/// <summary>
			/// Optional signature bytes; null means the group has none, and the copy constructor
			/// keeps it null.
			/// </summary>
			public byte[]		aSig ;
			public bool			bBinSig ;
			/// <summary>
			/// In the default sets this is the group's index within its collection's pGroups at the
			/// time it was added, e.g. 0 for the first group and 8 for the ninth.
			/// </summary>
			public uint			uSigID ;

		}


		[Serializable]
		public class PattColl
		{
			public string		psName ;
			public string		psAllPatts ;
			/// <summary>
			/// Holds PattGroup objects; psAllPatts is set separately, e.g. written out literally in
			/// CreateDefaultPatterns, rather than built from these groups.
			/// </summary>
			public ArrayList	pGroups ;

			/// <summary>
			/// Deep copy: every string goes through string.Copy and the pattern and signature
			/// arrays are rebuilt, so no array is shared with pToCopy. It requires psName,
			/// psAllPatts, pGroups, each group's psName and aPattStrs, and their entries to be
			/// non-null, since string.Copy throws on null.
			/// </summary>
			public PattColl( PattColl pToCopy )
			{
				psName		= string.Copy( pToCopy.psName ) ;
				psAllPatts	= string.Copy( pToCopy.psAllPatts ) ;

				int				iI, iNumGroups, ioldNumStrsInAPattGrp, iStrEntry, iNumBytesInGrpSig, iByte ;
				PattGroup		pNewGrp, pOldGrp ;

				iNumGroups = pToCopy.pGroups.Count ;
				pGroups = new ArrayList( iNumGroups ) ;

				for( iI = 0 ; iI < iNumGroups ; iI++ )
				{
					pOldGrp = pToCopy.pGroups[ iI ] as PattGroup ;
					pNewGrp = new PattGroup() ;

					pNewGrp.psName	= string.Copy( pOldGrp.psName ) ;

					ioldNumStrsInAPattGrp	= pOldGrp.aPattStrs.Length ;
					iStrEntry				= 0 ;

					pNewGrp.aPattStrs = new String[ ioldNumStrsInAPattGrp ] ;
																	
					while( iStrEntry < ioldNumStrsInAPattGrp )
					{
						pNewGrp.aPattStrs[ iStrEntry ] = string.Copy( pOldGrp.aPattStrs[ iStrEntry ] ) ;

						iStrEntry++ ;
					}

					// A null signature stays null in the copy rather than becoming an empty array.
					if( null != pOldGrp.aSig )
					{
						iNumBytesInGrpSig	= pOldGrp.aSig.Length ;
						iByte				= 0 ;

						pNewGrp.aSig		= new byte[ iNumBytesInGrpSig ] ;

						pNewGrp.aSig.Initialize();

						while( iByte < iNumBytesInGrpSig )
						{
							pNewGrp.aSig[ iByte ] = pOldGrp.aSig[ iByte ] ;

							iByte++ ;
						}
					}

					pNewGrp.bBinSig		= pOldGrp.bBinSig ;
					pNewGrp.uSigID		= pOldGrp.uSigID ;

					pGroups.Add( pNewGrp ) ;
				}
			}

			/// <summary>
			/// Keeps the given strings and list by reference without copying them; the asserts run
			/// only in debug builds.
			/// </summary>
			public PattColl( string psCollName, string psAllPattStrs, ArrayList pGrpList )
			{
				psName		= psCollName ;
				psAllPatts	= psAllPattStrs ;
				pGroups		= pGrpList ;

				Debug.Assert( psAllPatts != null && psName != null && pGroups != null ) ; 
				Debug.Assert( psName.Length != 0 && pGroups.Count != 0 ) ; 
			}

			/// <summary>
			/// Leaves every field null; psName, psAllPatts and pGroups must be filled before
			/// _PattsInvalid or the copy constructor will accept the object.
			/// </summary>
			public  PattColl()
			{
			}
		}



		[MiscellaneousBits(1)]
		[Serializable]
		public class StoredData
		{
			/// <summary>
			/// List of PattColl; this is the part _PattsInvalid checks and
			/// GetDeepCopyOfPatternsCollection copies.
			/// </summary>
			public ArrayList		pColls ;

			/// <summary>
			/// Not validated on load, and null again when the defaults replace the store.
			/// </summary>
			public ArrayList		pPaths ;

			// Which pattern group was active from 0 to n-1 or n if no pattern group was active (n is the number of pattern groups)
			public int				iActiveFilter ; 
		}


		// Only lets the types of the stored data through when reading the data file
		private sealed class StoreBinder : SerializationBinder
		{
			/// <summary>
			/// Compares only the full type name, ignoring the assembly name, against the four
			/// listed types. Any other name throws SerializationException, which LoadFromDisk
			/// catches and reports.
			/// </summary>
			public override Type BindToType( string psAssemblyName, string psTypeName )
			{
				Type[]	aAllowed = { typeof( StoredData ), typeof( PattColl ), typeof( PattGroup ), typeof( ArrayList ) } ;

				foreach( Type pType in aAllowed )
				{
					if( pType.FullName == psTypeName )
						return pType ;
				}

				throw new SerializationException( "Unexpected type in data file: " + psTypeName ) ;
			}
		}


		/// <summary>
		/// After LoadFromDisk returns this is never null, because an empty or rejected store is
		/// replaced by the defaults.
		/// </summary>
		public StoredData m_pStore ;

		public MStorage()
		{
			m_pStore = new StoredData() ;
			return ;
		}

		/// <summary>
		/// Builds two new collections on each call: the first has nine groups and the second has
		/// one group without a signature. A single ArrayList is cleared and refilled for each
		/// group, and CopyToGCStrArr turns it into a new array each time, so the groups share no
		/// array.
		/// </summary>
		public static ArrayList CreateDefaultPatterns()
		{
			PattGroup	p1, p2, p3, p4, p5, p6, p7, p8, p9 ;
			PattColl	pColl1, pColl2 ;
			ArrayList	pToRet ;				

			byte[]		aSig1 = {	0x4D, 0x69, 0x63, 0x72, 0x6f, 0x73, 0x6f, 0x66, 0x74, 0x20, 0x43, 0x2F, 0x43, 0x2B, 0x2B } ;

			byte[]		aSig2 = {  0x56, 0x43, 0x50, 0x43, 0x48 } ;

			byte[]		aSig3 = {	0x4D, 0x69, 0x63, 0x72, 0x6f, 0x73, 0x6f, 0x66, 0x74, 0x20, 
										0x4C, 0x69, 0x6E, 0x6B, 0x65, 0x72 } ; 

			byte[]		aSig4 = {	0x49, 0x6E, 0x63, 0x72, 0x65, 0x6D, 0x65, 0x6e, 0x74, 0x61, 
										0x6C, 0x20, 0x42, 0x75, 0x69, 0x6c, 0x64, 0x20, 
										0x44, 0x61, 0x74, 0x61 } ; 

			byte[]		aSig5 = {	0x4C, 0x01 } ;

			byte[]		aSig7 = {	0x99, 0x19, 0x10, 0x08, 0x02 } ;

			byte[]		aSig6 = {	0xCE, 0xCA, 0xEF, 0xBE, 0x01 } ;

			byte[]		aSig8 = { 0x00, 0x02, 0x00, 0x07  } ;

			byte[]		aSig9 = { 0x00, 0x00, 0x00, 0x00 } ; 

			ArrayList	pPatterns = new ArrayList( 8 ) ;

			pToRet = new ArrayList( 2 ) ;

			pColl1			= new PattColl() ; 
			pColl1.psName	= "VS 7.x Generated Utility Files" ;
			pColl1.pGroups	= new ArrayList( 9 ) ; 

			p1				= new PattGroup() ;
			p1.psName		= "MS C/C++ Databases" ;
			p1.aSig			= aSig1 ;

			pPatterns.Add( "*.bsc" ) ;
			pPatterns.Add( "*.idb" ) ;
			pPatterns.Add( "*.ncb" ) ;
			pPatterns.Add( "*.pdb" ) ;

			p1.aPattStrs	= CopyToGCStrArr( pPatterns ) ;

			p1.bBinSig		= false ;
			// Read before the Add, so the ID equals the group's index: 0 here, 1 for p2, and so on
			// up to 8 for p9.
			p1.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p1 ) ;

			p2				= new PattGroup() ;
			p2.psName		= "VC Precompiled Header" ;
			p2.aSig			= aSig2 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.pch" ) ;

			p2.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p2.bBinSig		= false ;
			p2.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p2 ) ; 

			p3				= new PattGroup() ;
			p3.psName		= "MS C/C++ Compiled Resources" ;
			p3.aSig			= aSig9 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.aps" ) ;
			pPatterns.Add( "*.res" ) ;

			p3.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p3.bBinSig		= true ;
			p3.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p3 ) ;

			p4				= new PattGroup() ; 
			p4.psName		= "MS Incremental Linker File" ;
			p4.aSig			= aSig3 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.ilk" ) ;

			p4.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p4.bBinSig		= false ;
			p4.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p4 ) ;

			p5				= new PattGroup() ;
			p5.psName		= "VC Source Browser Intermediate file" ;
			p5.aSig			= aSig8 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.sbr" ) ;

			p5.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p5.bBinSig		= true ;
			p5.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p5 ) ;

			p6				= new PattGroup() ;
			p6.psName		= "VS.Net Managed Incremental Build Data" ;
			p6.aSig			= aSig4 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.incr" ) ;

			p6.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p6.bBinSig		= false ;
			p6.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p6 ) ;

			p7				= new PattGroup() ;
			p7.psName		= "MSC Object File" ;
			p7.aSig			= aSig5 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.obj" ) ;

			p7.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p7.bBinSig		= true ;
			p7.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p7 ) ;

			p8				= new PattGroup() ;
			p8.psName		= "VS.Net Compiled Managed Resources" ;
			p8.aSig			= aSig6 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.resources" ) ;

			p8.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p8.bBinSig		= true ;
			p8.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p8 ) ;

			p9				= new PattGroup() ; 
			p9.psName		= "C# IntelliSense Database" ;
			p9.aSig			= aSig7 ;

			pPatterns.Clear() ; 

			pPatterns.Add( "*.projdata" ) ;

			p9.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p9.bBinSig		= true ;
			p9.uSigID		= (uint)pColl1.pGroups.Count ;

			pColl1.pGroups.Add( p9 ) ;

			// Written out literally rather than derived from the groups above; it lists the same
			// thirteen patterns in the same order.
			pColl1.psAllPatts = "*.bsc *.idb *.ncb *.pdb *.pch *.aps *.res *.ilk *.sbr *.incr *.obj *.resources *.projdata" ;

			pToRet.Add( pColl1 ) ;

			pColl2			= new PattColl() ;
			pColl2.psName	= "VS Generated ASCII Files" ;

			pColl2.pGroups	= new ArrayList() ; 

			// p1 now refers to a new object, so the first collection's group is left unchanged.
			p1				= new PattGroup() ;
			p1.psName		= "MS C/C++ ASCII Output files (no signature)" ;
			p1.aSig			= null ;

			pPatterns.Clear() ;

			pPatterns.Add( "*.i" ) ;
			pPatterns.Add( "*.map" ) ; 
			pPatterns.Add( "*.cod" ) ; 
			pPatterns.Add( "*.tlh" ) ;
			pPatterns.Add( "*.tli" ) ;

			p1.aPattStrs	= CopyToGCStrArr( pPatterns ) ; 
			p1.bBinSig		= false ;
			p1.uSigID		= (uint)pColl2.pGroups.Count ;

			pColl2.pGroups.Add( p1 ) ; 

			pColl2.psAllPatts = "*.i *.map *.cod *.tlh *.tli" ;

			pToRet.Add( pColl2 ) ; 

			return pToRet ; 
		}

		public void  LoadFromDisk()
		{
			string			psPath = Environment.ExpandEnvironmentVariables( 
				@"%USERPROFILE%\CompClean1.dat" ) ;
			FileInfo		pFileInfo = new FileInfo( psPath ) ;
			BinaryFormatter	pFormatter = new BinaryFormatter() ;
			FileStream		pStream = null ;

			pFormatter.Binder = new StoreBinder() ;
			
			// Cleared first, so a missing file, a read error or a root object that isn't
			// StoredData all leave null, which _PattsInvalid turns into the defaults.
			m_pStore = null ;

			if( true == pFileInfo.Exists )
			{
				try 
				{
					pStream = pFileInfo.OpenRead() ;
					// 'as' yields null when the root object is another allowed type, such as
					// ArrayList.
					m_pStore = pFormatter.Deserialize( pStream ) as StoredData ;
				}
				catch( Exception ex )
				{
					// The error is only shown; loading goes on and falls back to the defaults
					// below.
					NiceMsgBox.MsgBox.Error( "Unable to load data file: " + pFileInfo.FullName + ", Error: " + ex.Message  ) ; 
				}
				finally 
				{
					if(  null != pStream )
						pStream.Close() ; 
				}
			}
						
			if( true == _PattsInvalid() )
			{
				// A fresh StoredData, so pPaths is null and iActiveFilter is 0 whenever the
				// defaults are used, even if the file held paths.
				m_pStore			= new StoredData() ; 
				m_pStore.pColls		= CreateDefaultPatterns() ;	
			}
			return ;
		}

		public void  SaveToDisk()
		{
			string			psPath = Environment.ExpandEnvironmentVariables( 
				@"%USERPROFILE%\CompClean1.dat" ) ;
			BinaryFormatter	pFormatter = new BinaryFormatter() ;
			FileStream		pStream = null ;
			
			try 
			{
				// FileMode.Create replaces any earlier content of the file.
				pStream = System.IO.File.Open( psPath, FileMode.Create ) ;
				// Writes m_pStore as it is, without validation; a null store makes Serialize
				// throw, and that is reported like any other error.
				pFormatter.Serialize( pStream, m_pStore ) ; 	
			}
			catch( Exception ex )
			{
				NiceMsgBox.MsgBox.Error( "Unable to save data to: \"" + psPath + "\", Error: " + ex.Message ) ; 
			}
			finally 
			{
				if(  null != pStream )
					pStream.Close() ; 
			}
		}

		// Extracts all stored strings, and copies them to a string array which has exactly the necessary amount of memory
		public static string[]  CopyToGCStrArr( IList pList )
		{
			int i ;
			string[] aPToRet ;

			// Entries that aren't strings become null through 'as'; an empty list gives an empty
			// array, and a null list throws on Count.
			aPToRet = new String[ pList.Count ] ;

			for( i = 0 ; i < aPToRet.Length ; i++ )
				aPToRet[ i ] = pList[ i ] as string ;

			return aPToRet ;	
		}

		public ArrayList  GetDeepCopyOfPatternsCollection()
		{
			int			i, iNumPattColls ;
			ArrayList	pPattCollList ;
			PattColl		pColl = null ;	
						
			// Needs a loaded store; after LoadFromDisk, pColls holds at least one collection.
			Debug.Assert( null != m_pStore && null != m_pStore.pColls ) ;

			iNumPattColls = m_pStore.pColls.Count ;

			Debug.Assert( 0 != iNumPattColls ) ; 

			pPattCollList = new ArrayList( iNumPattColls ) ;

			for( i = 0 ; i < iNumPattColls ; i++ )
			{
				// Each collection goes through the PattColl copy constructor, so the returned list
				// and everything under it is separate from m_pStore.
				pColl = new PattColl( m_pStore.pColls[ i ] as PattColl ) ;
				pPattCollList.Add( pColl ) ;
			}

			return pPattCollList ; 
		}

		//  Determines if either
		//  - The struct does not exist, or 
		//  - One of the 'datanodes' is null, or
		//	- The pattern collection is 'empty'...
		private bool  _PattsInvalid()
		{
			// A null store, a null list or no collections at all count as invalid straight away.
			if( null == m_pStore || null == m_pStore.pColls || m_pStore.pColls.Count == 0 )
				return true ; 

			bool				bInvalid = false ;
			PattColl			pColl = null ;
			int					iGroupNum, i, j ;
			PattGroup			pGrp ;
						
			try 
			{
				// The outer loop also tests bInvalid, because the break in the inner group loop
				// leaves only that inner loop.
				for( j = 0 ; j < m_pStore.pColls.Count && false == bInvalid ; j++ )
				{
					pColl			= m_pStore.pColls[ j ] as PattColl ;
					// An entry that isn't a PattColl comes out of 'as' as null and is rejected
					// here, as is a collection with an empty name, an empty pattern string or no
					// groups.
					if( null == pColl || null == pColl.pGroups || null == pColl.psAllPatts || null == pColl.psName ||
						pColl.psAllPatts.Length == 0 || pColl.psName.Length == 0 || pColl.pGroups.Count < 1 )
					{
						bInvalid = true ; 
						break ; 
					}

					iGroupNum = pColl.pGroups.Count ;

					for( i = 0 ; i < iGroupNum ; i++ )
					{
						pGrp		= pColl.pGroups[ i ] as PattGroup ;

						// A group needs a non-empty name and at least one pattern string; aSig may
						// be null, and the pattern strings themselves are not checked.
						if( null == pGrp || null == pGrp.aPattStrs || null == pGrp.psName || pGrp.aPattStrs.Length == 0 ||
							pGrp.psName.Length == 0 )
						{
							bInvalid = true ; 
							break ;
						}
					}
				}
			}
			catch( Exception ex )
			{
				Debug.WriteLine( "Exception raised in MStorage::_PattsInvalid(), ", ex.Message ) ;
				// Any exception while walking the data counts as invalid, so the caller falls back
				// to the defaults.
				bInvalid = true ; 			
			}

			return bInvalid ; 
		}
	}
}
