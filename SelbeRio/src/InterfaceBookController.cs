/*
 * Runs a two-book selection screen. Hovering a book shows its first child as an overlay, and
 * clicking opens that book. Opening brings the chosen book to the centre at full scale and shrinks
 * the other book to half scale. The other book moves to the switch position for the chosen index,
 * its units are hidden, and the chosen book's units are shown once that move ends. The last opened
 * index is kept in a static field, so a later Start opens that book directly and skips the intro
 * tweens.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;

public class InterfaceBookController : MonoBehaviour {


    public Transform[] switchPositions;

    public GameObject[] books;

    public GameObject overlay;

    public InterfaceUnitMultidimensionalArray[] booksUnits;

    GameObject selectedBook;

    public void Start() {

        foreach (GameObject book in books) {
            book.AddComponent<MouseEventSystem>().MouseEvent += OnBookTrigger;
        }
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        if(LastBook != -1) {
            foreach(GameObject book in books) {
                book.GetComponent<DOTweenAnimation>().enabled =false;
            }
            // The intro tweens are disabled so the remembered book opens without them.
            OpenBook(books[LastBook]);
        } else {
            foreach(GameObject book in books) {
                book.GetComponent<DOTweenAnimation>().DOPlay();
            }
        }
    }


    private bool canClick = true;

    private void OnBookTrigger(GameObject target, MouseEventType type) {

        if (type == MouseEventType.CLICK && canClick) {
            OpenBook(target);
        }

        if (type == MouseEventType.ENTER && canClick) {
            overlay = target.transform.GetChild(0).gameObject;
            overlay.SetActive(true);
        }

        if (type == MouseEventType.EXIT && canClick) {
            overlay = target.transform.GetChild(0).gameObject;
            overlay.SetActive(false);
        }
    }
    private static int LastBook = -1;

    public void OpenBook(GameObject target, bool animate = true) {

        if (selectedBook != null && selectedBook == target) {
            return;
        }

        int bookIndex = System.Array.IndexOf(books, target);

        selectedBook = target;

        overlay = target.transform.GetChild(0).gameObject;
        overlay.SetActive(false);

        // This is static, so it outlasts scene reloads and is read by Start.
        LastBook = bookIndex;

        // A swap still running for the previous book must not show its units.
        StopAllCoroutines();
        StartCoroutine(ShowBookUnits(bookIndex));

    }

    IEnumerator ShowBookUnits(int bookIndex) {

        GameObject otherGameObject = books.Where(e => e != selectedBook).FirstOrDefault();

        selectedBook.transform.DOScale(1, 0.5f);
        selectedBook.transform.DOMove(Vector3.zero, 0.5f).SetEase(Ease.OutExpo);

        otherGameObject.transform.DOScale(0.5f, 0.5f);

        // The index flip assumes exactly two books and hides the unit group of the book not
        // chosen.
        foreach (InterfaceUnit element in booksUnits[bookIndex == 0 ? 1 : 0].elements) {
            element.Hide();
        }

        // The chosen units appear only after the other book finishes moving.
        yield return otherGameObject.transform.DOMove(switchPositions[bookIndex].position, 0.5f).SetEase(Ease.OutExpo).WaitForCompletion();

        foreach (InterfaceUnit element in booksUnits[bookIndex].elements) {
            element.Show();
        }
    }


}
